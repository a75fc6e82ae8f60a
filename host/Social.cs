// What the social, friends, gate, ad and cutscene popups hold beyond their linkages (list-item prefabs, scroll
// views, the font their name labels are drawn with, buttons named as the art names them), and the story scenes.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	// Also the front end's social objects.
	static partial void SetUpSocialPrefabs(Dictionary<Type, GameObject> prefabs)
	{
		// the Parse account a development build (no social network) logs in with: none set
		new GameObject("SocialController").AddComponent<LansaLix.Social.SocialController>();
		// what is added to the prefabs below is part of them: made as assets
		EngineLoop.MakePrefab("SocialParts", _ => SetUpSocialParts(prefabs));
	}

	static void SetUpSocialParts(Dictionary<Type, GameObject> prefabs)
	{
		UIFont font = EngineLoop.MakePrefab("Font_Main", go => go.AddComponent<UIFont>()).GetComponent<UIFont>();
		for (int c = 32; c < 127; c++) font.bmFont.glyphs.Add(new BMGlyph { index = c });

		GameObject request = ListItem(typeof(SocialRequestListItem), "Button_Request", font);
		request.AddComponent<UIButton>();
		Set(prefabs[typeof(SocialRequestPopup)].GetComponent<SocialRequestPopup>(), "_socialRequestListItemPrefab", request);
		Set(prefabs[typeof(FriendLeaderboardPopup)].GetComponent<FriendLeaderboardPopup>(), "_friendListItemPrefab",
			ListItem(typeof(FriendLeaderboardListItem), "FriendLeaderboardListItem", font));
		// the high scores: the friends' slots in the player info panel, the connect button in the call to action
		GameObject scores = prefabs[typeof(LevelHighScoresWidget)];
		Move(scores, "PlayerInfoPanel", "Player1", "Player2", "Player3", "Player4");
		Move(scores, "Button_Social", "Icon_Social", "Label_SocialConnect");
		Move(scores, "FB_CallToAction", "Button_Social", "Label_ConnectCallToAction");
		// the title's connect art, the options screen's log-out art and the map's count of requests sit on their
		// buttons, which hide when not needed
		Move(prefabs[typeof(TitleScreen)], "Button_Social", "Button_BG_10", "Icon_Social", "Label_SocialConnect");
		Move(prefabs[typeof(OptionsCreditsScreen)], "Button_SocialLogout", "Button_BG_10", "Icon_Social", "Label_SocialConnect");
		Move(prefabs[typeof(MapScreen)], "Button_SocialRequests", "Label_RequestCount");
		// the gate's buy button carries its own label (the video button has another of that name)
		Move(prefabs[typeof(GatePopup)], "Button_BuyUnlock", "Label_Buy");
		foreach (Type list in new[] { typeof(SocialRequestPopup), typeof(FriendLeaderboardPopup) })
			ScrollView(prefabs[list], "Table");

		GameObject picker = prefabs[typeof(FriendPickerPopup)];
		var items = new List<FriendPickerListItem>();
		for (int i = 1; i <= 7; i++)
		{
			GameObject item = Child(picker, "Friend" + i);
			items.Add(item.AddComponent<FriendPickerListItem>());
			Inspect(item, 1);
		}
		Set(picker.GetComponent<FriendPickerPopup>(), "_friendListItems", items);

		foreach (Type type in new[] { typeof(SocialLoginPopup), typeof(SocialInvitePopup), typeof(SocialRequestPopup), typeof(FriendLeaderboardPopup),
			typeof(FriendPickerPopup), typeof(LevelHighScoresWidget), typeof(GatePopup), typeof(GateAskFriendsPopup), typeof(AdRewardPopupWidget),
			typeof(CutsceneTextWidget) })
			Dress(prefabs[type], font);
	}

	// A list item: its class, a child for each linkage and serialized part, dressed as the art would be.
	static GameObject ListItem(Type type, string name, UIFont font)
	{
		return EngineLoop.MakePrefab(name, go =>
		{
			go.AddComponent(type);
			Linkages(go, type, 0);
			Inspect(go, 1);
			Dress(go, font);
		});
	}

	// Puts children of the root under another part.
	static void Move(GameObject root, string parent, params string[] children)
	{
		Transform to = Find(root.transform, parent);
		foreach (string child in children) root.transform.Find(child).SetParent(to, false);
	}

	// The table of a list scrolls inside a scroll view (its parent).
	static void ScrollView(GameObject popup, string table)
	{
		Transform t = Find(popup.transform, table);
		GameObject view = Child(t.parent.gameObject, "ScrollView");
		view.AddComponent<UIPanel>();
		view.AddComponent<UIScrollView>();
		t.SetParent(view.transform, false);
	}

	// Labels get the font; a button or label made for a serialized field ("_inviteButton") takes the art's name ("Button_Invite").
	static void Dress(GameObject root, UIFont font)
	{
		foreach (UILabel label in root.GetComponentsInChildren<UILabel>(true))
			if (label.bitmapFont == null) label.bitmapFont = font;
		foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
			for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Component c = f.GetValue(mb) as Component;
					if (c == null || c.gameObject.name != f.Name || !(c is UIButton || c is UILabel)) continue;
					string kind = c is UIButton ? "Button" : "Label";
					string part = f.Name.TrimStart('_').Replace(kind, "");
					if (part.Length == 0) continue;
					c.gameObject.name = kind + "_" + char.ToUpperInvariant(part[0]) + part.Substring(1);
				}
	}

	// The story scenes, one for each story the localization tells (CUTSCENE_<N>_TEXT_...): the cutscene's camera,
	// scaled to the screen, looking at the scene's painted backdrop.
	static partial void RegisterCutsceneScenes()
	{
		for (int i = 2; i <= 3; i++)
		{
			string name = "Cutscene" + i;
			EngineLoop.RegisterScene(name, () =>
			{
				GameObject scene = Child(null, name);
				GameObject camera = Child(scene, "Camera");
				camera.AddComponent<Camera>();
				camera.AddComponent(typeof(GameControl).Assembly.GetType("CutsceneCameraScaler")); // internal to the game
				Child(scene, "Backdrop").AddComponent<MeshRenderer>();
			});
		}
	}
}
