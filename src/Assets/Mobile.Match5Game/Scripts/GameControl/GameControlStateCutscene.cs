/*
 * Shows a story cutscene between levels. On entry it loads the cutscene scene, fades in, gathers
 * the cutscene's localized lines and hands them to the text widget. When the widget finishes, its
 * callback either quits with the next level number or loads a stored level. The event's miParam0
 * picks the level to load afterwards, with 0 meaning quit, and miParam1 picks the cutscene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LansaLix.Audio;

public class GameControlStateCutscene : GameControlStateBase
{
	private int _levelToLoad;
	
	public GameControlStateCutscene()
		: base()
	{
	}

	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
		// Kept in a field because the widget's finish callback reads it later, after this method
		// has returned.
		_levelToLoad = data.miParam0;

		UIController.Instance.CleanupUiOnSceneTransition();
	
		int cutsceneIndex = data.miParam1;
		UIController.Instance.StartCoroutine(SetupCutscene(cutsceneIndex));
		
		if (!AppConfig.Instance.DataManager.LocalPlayerData.MuteMusic)
		{
			AudioMusicComponent.Instance.Play("MatchQuestMenu");
		}
	}
	
	public override void OnStateUpdate()
	{
	}
	
	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
	}
	
	private IEnumerator SetupCutscene(int cutsceneIndex)
	{
		Application.LoadLevel("Cutscene" + cutsceneIndex);

		yield return new WaitForEndOfFrame();

		yield return UIController.Instance.StartCoroutine(UIController.Instance.FadeLoad(false, 0.3f));
		
		List<string> cutsceneTextList = new List<string>();
		string keyRoot = string.Format("CUTSCENE_{0}_TEXT_", cutsceneIndex);

		// Reads keys CUTSCENE_n_TEXT_1, _2 and so on in order, and stops at the first missing one.
		// For cutscene 3 with only _1 and _2 present, two lines are collected; if _1 is absent,
		// the list is empty.
		int lineIndex = 1;
		string currentKey = keyRoot + lineIndex;
		while (Localization.Exists(currentKey))
		{
			cutsceneTextList.Add(Localization.Get(currentKey));
			
			++lineIndex;
			currentKey = keyRoot + lineIndex;
		}
		
		CutsceneTextWidget widget = UIController.Instance.GetWidget<CutsceneTextWidget>();
		widget.Initialize(cutsceneTextList, true, () => {				
			
			if ( _levelToLoad == 0 )
			{
				LbEventSys.Instance.Broadcast(LbEventID.CtrlQuit, new LbEventData() { miParam0 = LevelData.Instance.level+1 } );
			}
			else
			{
				AudioMusicComponent.Instance.Stop();
				UIController.Instance.StartCoroutine(LoadLevel(_levelToLoad, 0));
			}
		});
		widget.Show();
	}
}
