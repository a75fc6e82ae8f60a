/*
 * Collects static UI helpers for a Unity game built on NGUI widgets: reflection-driven injection
 * of scene objects into fields, hierarchy lookups, display strings and sprites, and asynchronous
 * flows for social login, coin purchases, reward ads, invites and life gifts. InjectLinkages
 * drives the injection chain: it gathers a member's InjectLinkage attributes, and Retrieve
 * resolves each one, using GetGameObject and GetGameObjectRecursively to walk the hierarchy. The
 * asynchronous flows mostly follow one pattern: disable the caller's controls, show a WaitPopup,
 * wait on an IAsyncToken through Ready, then show a result popup. The caller's controls are
 * re-enabled either at once or when that popup closes.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using LansaLix;
using LansaLix.Social;
using LansaLix.FileSystem;
using LansaLix.AdNetwork;

public static class UIUtil
{
    //Re-usable and static work-cache for the COMPARER delegate
    static Comparison< InjectLinkage > _linkageComparer;
    /// <summary>
    /// Scratch buffer for one member's InjectLinkage attributes at a time, shared across all calls.
    /// It has room for 10, so an eleventh attribute on one member would index past its end while
    /// being collected.
    /// </summary>
    static readonly InjectLinkage[] _linkageWorkCache = new InjectLinkage[ 10 ];

    /// <summary>
    /// Walks every instance member of the runtime type, collects its InjectLinkage attributes and
    /// resolves each through Retrieve relative to instance.transform. The result is written by
    /// reflection. One attribute assigns a single object; several require a List&lt;T&gt; member,
    /// which is filled in Ordinal order.
    /// </summary>
    public static void InjectLinkages( MonoBehaviour instance )
    {
        for( int i = 0; i < _linkageWorkCache.Length; i++ ) { 
            _linkageWorkCache[ i ] = null; 
        }

        var m_type = instance.GetType();
		// Without DeclaredOnly this also returns inherited public and protected members, but
		// private members declared in base classes are not returned, so those are never injected.
		var m_fList = m_type.GetMembers( System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic );
		
		for (int i = 0, n = m_fList.Length; i < n; ++i) {
            var m_fieldInfo = m_fList[ i ];
            // Cleared for each member so that entries left by the previous member are neither
            // sorted into nor read as this member's linkages.
            Array.Clear( _linkageWorkCache, 0, _linkageWorkCache.Length );
            var m_attributes = Attribute.GetCustomAttributes( m_fieldInfo );
            int attributeCount = 0;
            for( int a = 0; a < m_attributes.Length; a++ ) {
                // Exact type comparison, so attributes derived from InjectLinkage are not
                // collected.
                if( m_attributes[ a ].GetType() == typeof( InjectLinkage ) ) {
                    _linkageWorkCache[ attributeCount ] = m_attributes[ a ] as InjectLinkage;
                    attributeCount++;
                }
            }

            if( attributeCount == 0 ) { continue; }

            var m_fieldType = m_fieldInfo.GetPropertyOrFieldType();
            bool isMultipleLinkageInjection = false;
            var m_attributeType = m_fieldType;

            if( attributeCount > 1 ) {
                // Only a constructed List<T> may receive several linkages; an array or any other
                // collection type throws here.
                if( !m_fieldType.IsGenericType || m_fieldType.GetGenericTypeDefinition() != typeof( List<> ) ) {
                    throw new Exception( string.Format( "Could not inject into {0}. InjectLinkages can only inject multiple linkages into a List<T>.", m_fieldType.ToString() ) );
                }
                
                m_attributeType       = m_fieldType.GetGenericArguments()[ 0 ];
                isMultipleLinkageInjection = true;

                // Non-null entries sort ascending by Ordinal and nulls sink to the end, so the
                // filled slots stay at indices 0 to attributeCount-1. For example, ordinals 3 then
                // 1 become 1, 3. Array.Sort is not stable, so equal ordinals have no guaranteed
                // order.
                Array.Sort( _linkageWorkCache, ( InjectLinkage a, InjectLinkage b ) => {
                    if( a == null && b != null ) { return 1; }
                    if( a != null && b == null ) { return -1; }
                    if( a == null && b == null ) { return 0; }
                    
                    return a.Ordinal - b.Ordinal;
                } );
            }

            // A List<T> is always built, even for one linkage. A Retrieve result of null, from
            // IgnoreIfNotFound, is added as a null element.
            var multipleLinkageValue = (System.Collections.IList)Activator.CreateInstance( typeof( List<> ).MakeGenericType( new Type[]{ m_attributeType } ) );
            for( int a = 0; a < attributeCount; a++ ) {
                multipleLinkageValue.Add( Retrieve( _linkageWorkCache[ a ], instance.transform, m_attributeType ) ); 
            }

            // With one attribute on a UIButton field, the list holds one UIButton and element 0 is
            // assigned. With several, the whole list is assigned.
            var singleLinkageValue = ( isMultipleLinkageInjection ) ? multipleLinkageValue : multipleLinkageValue[ 0 ];

            var property = m_fieldInfo as System.Reflection.PropertyInfo;
            if( property == null ) {
                var field = m_fieldInfo as System.Reflection.FieldInfo;
                // A member that is neither a property nor a field ends the scan of all remaining
                // members, not only this one.
                if( field == null ) { break; }
                field.SetValue( instance, singleLinkageValue );
            }
            else {
                // Passing true to GetSetMethod lets private setters be used as well.
                property.GetSetMethod( true ).Invoke( instance, new object[] { singleLinkageValue } );
            }
        }
    }

    /// <summary>
    /// Gets the component.
    /// </summary>
    /// <returns>Component with specific type</returns>
    /// <param name="gameObjectQuery">Game object query.</param>
    /// <param name="parent">Parent.</param>
    /// <typeparam name="T">Type of component</typeparam>
    public static T GetComponentOnGameObject<T>(string gameObjectQuery, Transform parent) where T : MonoBehaviour
    {
        // Transform.Find follows '/' through direct children only, unlike GetGameObject, which
        // searches all descendants. The result is null when the child is missing or has no T.
        var child = parent.Find( gameObjectQuery );
        return ( child != null ) ? child.GetComponent<T>() : default( T );
    }
    
    // Add a component to a game object, or if it already has one, get it. All based off
    // name strings that are the path of the game object from the parent, i.e. "ParentItem/SubItem/ComponentObject"
    public static T GetOrAddComponentOnGameObject<T>( string gameObjectQuery, Transform parent ) where T : MonoBehaviour
    {
        // Uses the same direct path lookup. Whenever the child exists the result is non-null,
        // because a missing component is added; when the path fails, null is returned.
        var child = parent.Find( gameObjectQuery );
        if( child != null )
        {
            T comp = child.gameObject.GetComponent<T>();
            if ( comp == null )
            {
                comp = child.gameObject.AddComponent<T>();
            }
            
            return comp;
        }

        return default( T );
    }

    public static string ToFormattedString(int number)
    {
        // "N0" gives grouped digits with no decimals using the current culture, e.g. 1234567
        // becomes "1,234,567" under en-US.
        return number.ToString("N0");
    }

    public static float GetFixedUiHeight()
    {
        // Finds the root by name on every call; returns 0 when the object or its UIRoot component
        // is missing.
        var uiRoot = ( GameObject.Find( "Game UI Root" ) != null ) ? GameObject.Find( "Game UI Root" ).GetComponent<UIRoot>() : null;
        return ( uiRoot == null ) ? 0f : uiRoot.manualHeight;
    }
    
    public static float GetFixedUiWidth()
    {
        // Reads ScaleUIRootByWidth.TargetWidth from the same named root, with 0 when it is absent.
        var uiRoot = ( GameObject.Find( "Game UI Root" ) != null ) ? GameObject.Find( "Game UI Root" ).GetComponent<ScaleUIRootByWidth>() : null;
        return ( uiRoot == null ) ? 0f : uiRoot.TargetWidth;
    }

    public static float GetWidthAspectRatioScalar()
    {
        // Divides the fixed UI height by the screen's pixel height, e.g. 1136 / 568 = 2. It
        // returns 0 when no UI root is found.
        return GetFixedUiHeight() / Screen.height;
    }

    public static void SetInteractiveUiElementsEnabled( GameObject rootGameObject, bool enabled )
    {
        // GetComponentsInChildren without includeInactive skips inactive objects, so controls
        // under inactive parents keep their state. Buttons toggle through isEnabled, scroll views
        // by enabling or disabling the component.
        var buttons = rootGameObject.GetComponentsInChildren<UIButton>();
        foreach ( var btn in buttons )
        {
            btn.isEnabled = enabled;
        }

        var scrollers = rootGameObject.GetComponentsInChildren<UIScrollView>();
        foreach ( var scroll in scrollers )
        {
            scroll.enabled = enabled;
        }
    }

    public static void SetSpriteBasedOnGameMode(Game.Mode gameMode, UISprite sprite)
    {
        // A mode not listed leaves the sprite's current name unchanged.
        switch(gameMode)
        {
            case Game.Mode.Excavation:              sprite.spriteName  = "Icon_Goal_01"; break;
            case Game.Mode.MonsterMatch:            sprite.spriteName  = "Icon_Goal_02"; break;
            case Game.Mode.TreasureRaid:            sprite.spriteName  = "Icon_Goal_03"; break;
            case Game.Mode.GuildChallenge:          sprite.spriteName  = "Icon_Goal_04"; break;
            case Game.Mode.TreasureDrop:            sprite.spriteName  = "Icon_Goal_05"; break;
            case Game.Mode.StatueCollection:        sprite.spriteName  = "Icon_Goal_06"; break;
            default:
                break;
        }
    }
    
    public static string GetGameModeName(Game.Mode gameMode)
    {
        // A mode not listed yields an empty string rather than a localized title.
        switch( gameMode )
        {
            case Game.Mode.MonsterMatch:            return Localization.Get("TXTID_GAMEMODE_MONSTER_MATCH_TITLE");
            case Game.Mode.TreasureRaid:            return Localization.Get("TXTID_GAMEMODE_TREASURE_RAID_TITLE");
            case Game.Mode.GuildChallenge:          return Localization.Get("TXTID_GAMEMODE_GUILD_CHALLENGE_TITLE");
            case Game.Mode.TreasureDrop:            return Localization.Get("TXTID_GAMEMODE_TREASURE_DROP_TITLE");
            case Game.Mode.StatueCollection:        return Localization.Get("TXTID_GAMEMODE_STATUE_COLLECTION_TITLE");
            case Game.Mode.Excavation:              return Localization.Get("TXTID_GAMEMODE_EXCAVATION_TITLE");               
            default:                                return System.String.Empty;
        }
    }
    
    /// <summary>
    /// Uses the same mode-to-key mapping as GetGameModeName but with _DESC keys; unlisted modes
    /// also give an empty string.
    /// </summary>
    public static string GetGameModeDescription(Game.Mode gameMode)
    {
        switch( gameMode )
        {
            case Game.Mode.MonsterMatch:            return Localization.Get("TXTID_GAMEMODE_MONSTER_MATCH_DESC");
            case Game.Mode.TreasureRaid:            return Localization.Get("TXTID_GAMEMODE_TREASURE_RAID_DESC");
            case Game.Mode.GuildChallenge:          return Localization.Get("TXTID_GAMEMODE_GUILD_CHALLENGE_DESC");
            case Game.Mode.TreasureDrop:            return Localization.Get("TXTID_GAMEMODE_TREASURE_DROP_DESC");
            case Game.Mode.StatueCollection:        return Localization.Get("TXTID_GAMEMODE_STATUE_COLLECTION_DESC");
            case Game.Mode.Excavation:              return Localization.Get("TXTID_GAMEMODE_EXCAVATION_DESC");               
            default:                                return System.String.Empty;
        }
    }
    
    /// <summary>
    /// Logs the user in through SocialManager and reports through onConnectionResult: true on
    /// success, false only after the user dismisses an error popup. All UI work and the callback
    /// are routed through UnityMainThreadRunner.Run.
    /// </summary>
    public static void AttemptSocialNetworkConnection(string analyticsUiLocationName, Action<bool> onConnectionResult)
    {
        // When the service installation is invalid, the callback goes to the installation request
        // and nothing else happens: no wait popup and no analytics event.
        if(!MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.IsServiceInstallationValid())
        {
            MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.RequestServiceInstallation(onConnectionResult);
            return;
        }

        var fbConnectPopup = MonoSingleton<UIController>.Instance.GetWidget<WaitPopup>();
        MonoSingleton<AppConfig>.Instance.Analytics.LogEvent( "Social_Facebook_Connect_Attempt", new Dictionary<string, object> { { "Location", analyticsUiLocationName } } );
        fbConnectPopup.ShowPopup( Localization.Get( SocialManager.MakeSocialPlatformStringID( "CONNECTING" ) ) );
        MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.Login().Ready((IAsyncToken<bool> token ) => {

            UnityMainThreadRunner.Run( () => {
                // The wait popup is hidden first on both the success and the failure path.
                fbConnectPopup.Hide();
            });

            if ( token.Success )
            {
                UnityMainThreadRunner.Run(()=> MonoSingleton<AppConfig>.Instance.Analytics.LogEvent("Social_Linked"));
                
                if ( onConnectionResult != null )
                {
                    UnityMainThreadRunner.Run(() => {
                        // token.Success is true in this branch, so the callback receives true.
                        onConnectionResult(token.Success);
                    });
                }
            }
            else
            {
                UnityMainThreadRunner.Run(() => {
                    
                    // The body starts as the generic message and is replaced only for recognised
                    // error codes.
                    string titleStr = Localization.Get(SocialManager.MakeSocialPlatformStringID("LOGIN_ERROR_TITLE"));
                    string bodyStr = Localization.Get(SocialManager.MakeSocialPlatformStringID("LOGIN_ERROR_GENERIC"));

                    // The error code is read only when Error is a SocialNetError; other errors
                    // keep the generic body.
                    if (token.Error is SocialNetError) {
                        var errorCode = (SocialNetError)(int)token.Error;
                        switch (errorCode)
                        {
                            case SocialNetError.InitFailure:
                                bodyStr = Localization.Get(SocialManager.MakeSocialPlatformStringID("LOGIN_ERROR_FACEBOOK_INIT"));
                                break;
                            case SocialNetError.LoginFailure:
                                bodyStr = Localization.Get(SocialManager.MakeSocialPlatformStringID("LOGIN_ERROR_FACEBOOK_LOGIN"));
                                break;
                            case SocialNetError.LoginCancelled:
                                bodyStr = Localization.Get(SocialManager.MakeSocialPlatformStringID("LOGIN_ERROR_FACEBOOK_CANCELLED"));
                                break;
                            case SocialNetError.DataManagerLoginFailure:
                                bodyStr = Localization.Get(SocialManager.MakeSocialPlatformStringID("LOGIN_ERROR_DATAMANAGER_LOGIN"));
                                break;
                            case SocialNetError.SDKInstallRequired:
                                bodyStr = Localization.Get(SocialManager.MakeSocialPlatformStringID("LOGIN_ERROR_FACEBOOK_INIT"));
                                break;
                            case SocialNetError.SDKUpgradeRequired:
                                bodyStr = Localization.Get(SocialManager.MakeSocialPlatformStringID("LOGIN_ERROR_FACEBOOK_INIT"));
                                break;
                            case SocialNetError.UnableToConnect:
                                bodyStr = Localization.Get(SocialManager.MakeSocialPlatformStringID("LOGIN_ERROR_CONNECTION"));
                                break;
                            case SocialNetError.AccountValidationRequired:
                                bodyStr = Localization.Get(SocialManager.MakeSocialPlatformStringID("LOGIN_ERROR_ACCOUNT_VALIDATION"));
                                break;
                            // Base case
                            case SocialNetError.ServiceFailure:
                            default:
                                break;
                        }
                    }

                    // The callback fires only when the user closes this popup, and it receives
                    // false.
                    MonoSingleton<UIController>.Instance.GetWidget<GenericPopupWidget>().OpenPopup( titleStr, bodyStr, false, null, true, () => {
                        if ( onConnectionResult != null )
                        {
                            UnityMainThreadRunner.Run(() => {
                                onConnectionResult(token.Success);
                            });
                        }
                    });
                });
            }
        });
    }

    /// <summary>
    /// Returns a token that succeeds with the store's boolean result or fails with its error. The
    /// token settles as soon as the store answers, before any result popup is dismissed.
    /// </summary>
    public static IAsyncToken<bool> AttemptCurrencyPurchase(CurrencyTuningData.CurrencyPackSize size, GameObject initiatingObject, string purchaseLocation)
    {
        var token = new AsyncToken<bool>();
        // The caller's controls stay disabled until one of the result paths re-enables them.
        SetInteractiveUiElementsEnabled( initiatingObject, false );

        WaitPopup purchaseWaitWidget = MonoSingleton<UIController>.Instance.GetWidget<WaitPopup>();
        string purchaseTxt = Localization.Get( "TXTID_PURCHASING_TITLE" );
        purchaseWaitWidget.ShowPopup( purchaseTxt );

        MonoSingleton<AppConfig>.Instance.IAPManager.PurchaseCoinPack(size, purchaseLocation, ((MonoSingleton<LevelData>.Instance)).level).Ready((IAsyncToken<bool> iapToken) =>
        {
            purchaseWaitWidget.Hide();
            if(iapToken.Success)
            {
                // A successful call whose Value is false shows no popup and re-enables the
                // controls at once.
                if(iapToken.Value)
                {
                    CurrencyPackTuningData pack = MonoSingleton<AppConfig>.Instance.DataManager.CurrencyData.GetCurrencyPackTuningData(size);
                    string txt = Localization.Get("TXTID_PURCHASE_COMPLETE_TITLE");
                    string bodyTxt = Localization.Get("TXTID_PURCHASE_COMPLETE_BODY");
                    // TotalPackAmount fills the {0} slot of the localized completion text.
                    string bodyMsg = string.Format( bodyTxt, pack.TotalPackAmount );
                    // Controls come back only when the completion popup closes.
                    MonoSingleton<UIController>.Instance.GetWidget<GenericPopupWidget>().OpenPopup( txt, bodyMsg, true, () => { SetInteractiveUiElementsEnabled( initiatingObject, true ); } );
                    MonoSingleton<AppConfig>.Instance.AudioSystem.Play( "Purchase" );
                }
                else
                {
                    SetInteractiveUiElementsEnabled( initiatingObject, true );
                }
                token.Succeed(iapToken.Value);
            }
            else
            {
                string txt = Localization.Get("TXTID_PURCHASE_FAILED_TITLE");
                string bodyTxt = Localization.Get("TXTID_PURCHASE_FAILED_BODY");
                // On failure the controls are likewise re-enabled only after the error popup
                // closes.
                MonoSingleton<UIController>.Instance.GetWidget<GenericPopupWidget>().OpenPopup( txt, bodyTxt, false, null, true, () => { SetInteractiveUiElementsEnabled( initiatingObject, true ); } );
                token.Fail(iapToken.Error);
                // Failed
            }
                
        });
            
        return token;
    }

    /// <summary>
    /// Plays a reward video, credits and saves any positive reward, and shows the reward popup.
    /// Music is lowered while the ad plays and the caller's controls are disabled until a result
    /// path re-enables them.
    /// </summary>
    public static void AttemptCurrencyVideoRewardAd( GameObject initiatingObject )
    {
        SetInteractiveUiElementsEnabled( initiatingObject, false );
        // Music is lowered only if the player has not muted it, and every exit path restores it
        // under the same check, so a muted setting is never overridden.
        if( !MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.MuteMusic ) {
            MonoSingleton<AppConfig>.Instance.AudioSystem.SetVolume( LansaLix.Audio.VolumeGroup.Music, 0f );
        }

        MonoSingleton<AppConfig>.Instance.AdManager.InitiateVideoRewardAd().Ready( ( IAsyncToken<int> videoAdResult ) => {
            if( videoAdResult.Success ) {
                int reward = videoAdResult.Value;
                // A reward of 0 or less credits nothing and shows no popup.
                if( reward > 0 ) {
                    MonoSingleton<AppConfig>.Instance.Analytics.LogEvent("Monetization_Coin_Reward_Ad_Watched");
                    MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.AddCurrency(reward);
                    // The currency is saved right after it is added, before the popup opens.
                    MonoSingleton<AppConfig>.Instance.DataManager.SaveLocalPlayer();
                    MonoSingleton<UIController>.Instance.GetWidget<AdRewardPopupWidget>().OpenPopup(reward, () => SetInteractiveUiElementsEnabled( initiatingObject, true ) );
                }
                else {
                    SetInteractiveUiElementsEnabled( initiatingObject, true );
                }
                // On a successful call the volume is restored whatever the reward was.
                if( !MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.MuteMusic ) {
                    MonoSingleton<AppConfig>.Instance.AudioSystem.SetVolume( LansaLix.Audio.VolumeGroup.Music, 1f );
                }
            }
            else {
                // The error is read as an integer code of AdNetResponse.
                var error = (AdNetService.AdNetResponse)( int )videoAdResult.Error;
                // Closing the ad is not treated as a failure: no popup, just controls and music
                // restored.
                if( error == AdNetService.AdNetResponse.ClosedByUser ) {
                    SetInteractiveUiElementsEnabled( initiatingObject, true );
                    if( !MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.MuteMusic ) {
                        MonoSingleton<AppConfig>.Instance.AudioSystem.SetVolume( LansaLix.Audio.VolumeGroup.Music, 1f );
                    }
                }
                else {
                    // Any other error shows a popup, and controls and music are restored only when
                    // it closes.
                    MonoSingleton<UIController>.Instance.GetWidget<GenericPopupWidget>().OpenPopup( Localization.Get( "TXTID_VIDEO_FAILED_TITLE" ), Localization.Get( "TXTID_VIDEO_FAILED_BODY" ), true, () => {
                        SetInteractiveUiElementsEnabled( initiatingObject, true ); 
                        if( !MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.MuteMusic ) {
                            MonoSingleton<AppConfig>.Instance.AudioSystem.SetVolume( LansaLix.Audio.VolumeGroup.Music, 1f );
                        }
                    } );

                }
            }
        } );
    }
    
    // star index is 0 to 2
    public static void SetStarSprite(UISprite starSprite, int starIndex, int numStarsPlayerHas)
    {
        // A star is lit when the player has more stars than its index. For example, with 2 stars,
        // index 0 is bronze, index 1 silver and index 2 disabled.
        if(numStarsPlayerHas > starIndex)
        {
            // A starIndex outside 0–2 with enough stars leaves the sprite unchanged.
            switch(starIndex)
            {
            case 0:
                starSprite.spriteName = "Icon_Star_Bronze";
                break;
            case 1:
                starSprite.spriteName = "Icon_Star_Silver";
                break;
            case 2:
                starSprite.spriteName = "Icon_Star_Gold";
                break;
            }
        }
        else
        {
            starSprite.spriteName = "Icon_Star_Disabled";
        }
    }
    
    /// This is a complete hack around the fact that repeated playing of the button animations leaves it
    /// ina  bad state or something. Something goes wrong with the animation causing the next~ish animation
    /// to play but clear off the scale in a bad way. Resetting it back to "normal" works
    public static void FixButtonAnimationState(this GameObject root)
    {
        // Stop all the button animations
        var playAnims = root.GetComponentsInChildren<UIPlayAnimation>(true);
        
        // This is an extension method on GameObject. It includes inactive children, stops each
        // legacy Animation and resets the scale to Vector3.one.
        foreach(var play in playAnims)
        {
            play.GetComponent<Animation>().Stop();
            play.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Does not disable controls itself but re-enables the caller's controls on completion. On
    /// failure the token fails at once while the popup is still open, and the controls return only
    /// when the popup closes.
    /// </summary>
    public static IAsyncToken<bool> SendGameInvite(GameObject uiGameObjectOfCaller, List<SocialFriendGeneric> friends) {
        var token = new AsyncToken<bool>();
        MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.SendRequest_Invite( friends ).Ready( ( IAsyncToken<bool> innerToken ) => {
            if( !innerToken.Success ) {
                string txt = Localization.Get( "TXTID_SEND_REQUEST_FAIL_TITLE" );
                string bodyTxt = Localization.Get( "TXTID_INVITE_FAILURE" );
                MonoSingleton<UIController>.Instance.GetWidget<GenericPopupWidget>().OpenPopup( txt, bodyTxt, false, null, true, () => {
                    SetInteractiveUiElementsEnabled( uiGameObjectOfCaller, true ); 
                });
                token.Fail( innerToken.Error );
            }
            else {
                SetInteractiveUiElementsEnabled( uiGameObjectOfCaller, true );
                token.Succeed( true );
            }
        });
        return token;
    }

    public static IAsyncToken<bool> SendLifeToFriend(SocialFriendGeneric friend)
    {
        var token = new AsyncToken<bool>();
        
        // A null friend fails the token immediately without any UI.
        if (friend == null) {
            token.Fail("No friend.");
            return token;
        }

        WaitPopup waitWidget = MonoSingleton<UIController>.Instance.GetWidget<WaitPopup>();
        waitWidget.ShowPopup( Localization.Get( "TXTID_SENDING_LIFE") );

        var socialManager = MonoSingleton<AppConfig>.Instance.DataManager.SocialManager;
        // If a GiveExtraLife request to this friend is already pending (Value true), the call
        // counts as success and nothing is sent.
        socialManager.AlreadyPendingRequest(friend, SocialRequest.RequestType.GiveExtraLife).Ready((alreadyToken) => {
            if (alreadyToken.Success) {
                if (!alreadyToken.Value) {
                    var friendArray = new List<SocialFriendGeneric>() { friend };
                    socialManager.SendRequest_GiveExtraLife(friendArray, null).Ready((sendToken) => {
                        waitWidget.Hide();
                        if (sendToken.Success) {
                            token.Succeed(true);
                        }
                        else {
                            string txt = Localization.Get("TXTID_SEND_REQUEST_FAIL_TITLE");
                            string bodyTxt = Localization.Get("TXTID_SEND_GIVE_EXTRA_LIFE_FAILURE");
                            MonoSingleton<UIController>.Instance.GetWidget<GenericPopupWidget>().OpenPopup( txt, bodyTxt, false, null, true, () => {
                                // The token fails only after the user closes the error popup, so
                                // anyone waiting on it sees the failure after dismissal.
                                token.Fail("Couldn't send life.");
                            });
                        }
                    });
                } else {
                    waitWidget.Hide();
                    token.Succeed(true);
                }
            } else {
                // A failed pending-request check shows the same failure popup as a failed send.
                waitWidget.Hide();
                string txt = Localization.Get("TXTID_SEND_REQUEST_FAIL_TITLE");
                string bodyTxt = Localization.Get("TXTID_SEND_GIVE_EXTRA_LIFE_FAILURE");
                MonoSingleton<UIController>.Instance.GetWidget<GenericPopupWidget>().OpenPopup( txt, bodyTxt, false, null, true, () => {
                    token.Fail("Couldn't send life.");
                });
            }
        });

        return token;
    }

    /// <summary>
    /// Scans the glyph list for each character, comparing the character code with each glyph's
    /// index. Empty text returns true; any unmatched character returns false at once.
    /// </summary>
    public static bool CanRenderAllGlyphs(BMFont bitmapFont, string text)
    {
        for(int i = 0; i < text.Length; ++i)
        {
            bool glyphFound = false;
            for (int index = 0; index < bitmapFont.glyphs.Count; ++index)
            {
                if (text[i] == bitmapFont.glyphs[index].index)
                {
                    glyphFound = true;
                    break;
                }
            }

            if(!glyphFound)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Resolves one attribute to a GameObject, the object itself when no query is given or the
    /// first descendant matching the path otherwise. It then returns that object or a component of
    /// the requested type.
    /// </summary>
    static object Retrieve( InjectLinkage attribute, Transform transform, Type type )
    {
        GameObject gameObject;
        if( attribute.QueryString == null ) {
            gameObject = transform.gameObject;
        }
        else {    
            gameObject = GetGameObject( attribute.QueryString, transform ) as GameObject;
        }

        if( null == gameObject ) {
            // The null becomes the field value or the list element.
            if( attribute.IgnoreIfNotFound ) { return null; }
            throw new Exception( string.Format( "Could not inject linkage into {0} for GameObject query : {1}", transform.gameObject.name, attribute.QueryString ) );
        }

        // When a GameObject is requested, the object is returned; otherwise an existing component
        // is returned, or one is added if missing.
        if( typeof( GameObject ) == type ) { return gameObject; }
		var component = gameObject.GetComponent( type );
		return ( component != null ) ? component : gameObject.AddComponent( type );
    }

	/// <summary>
	/// Each '/' segment is searched among all descendants of the previous match, not just its
	/// direct children. For example, "Panel/OkButton" finds the first Panel anywhere below, then
	/// the first OkButton anywhere below that Panel.
	/// </summary>
	static GameObject GetGameObject( string queryString, Transform transform )
	{
        var hierachy = queryString.Split( new char[] { '/' } );
		foreach( var name in hierachy ) {
            transform = GetGameObjectRecursively( name, transform );
            if( null == transform ) { return null; }
        }
		return transform.gameObject;
	}
	
	/// <summary>
	/// Searches depth-first in pre-order: a child is checked, then its whole subtree, before the
	/// next sibling, so the first match in that order wins.
	/// </summary>
	static Transform GetGameObjectRecursively( string name, Transform ancestor )
	{
		for( int i = 0; i < ancestor.childCount; ++i ) {
            var child = ancestor.GetChild( i );
            if( child.gameObject.name.Equals( name )) { return child; }
            var match = GetGameObjectRecursively( name, child );
            if( null != match ) { return match; }
        }
		return null;
	}
}
