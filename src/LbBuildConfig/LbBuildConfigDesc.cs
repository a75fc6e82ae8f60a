using UnityEngine;
using System;
using System.IO;
using System.Linq;

namespace LbBuildConfig
{
	/// <summary>
	/// Contains all of the project's build configuration information in a single place.
	/// </summary>
	public class LbBuildConfigDesc
	{
	    #region Public Project Info

	    public virtual string companyName
	    {
	        get
	        {
	            return  string.Empty;
	        }
            set
            {
            }
	    }

	    public virtual string longName
	    {
	        get
	        {
	            return  string.Empty;
	        }
            set
            {
            }
	    }
	    
	    public virtual string shortName
	    {
	        get
	        {
	            return  string.Empty;
	        }
            set
            {
            }
	    }
	    
	    public virtual string baseVersion
	    {
	        get
	        {
	            return  string.Empty;
	        }
            set
            {
            }
	    }
	    
	    public virtual string bundleVersionShort
	    {
	        get
	        {
	            return  string.Empty;
	        }
            set
            {
            }
	    }
	    
	    public virtual string fullVersion
	    {
	        get
	        {
	            return  string.Empty;
	        }
            set
            {
            }
	    }
	    
	    public virtual string bundleId
	    {
	        get
	        {
	            return  string.Empty;
	        }
            set
            {
            }
	    }
	    
	    #endregion Public Project Info

	    #region Android

	    public virtual int androidBundleVersionCode
	    {
	        get
	        {
	            return  0;
	        }
            set
            {
            }
	    }

	    public virtual string androidKeystoreFile
	    {
	        get
	        {
	            return  string.Empty;
	        }
            set
            {
            }
	    }
	    
	    public virtual string androidKeystorePasscode
	    {
	        get
	        {
	            return  string.Empty;
	        }
            set
            {
            }
	    }
	    
	    public virtual string androidActivityName
	    {
	        get
	        {
	            return  "com.unity3d.player.UnityPlayerNativeActivity";
	        }
            set
            {
            }
	    }
	    
	    public virtual string googlePlayPublicKey
	    {
	        get
	        {
	            return  string.Empty;
	        }
            set
            {
            }
	    }
	    
	    #endregion Android

	    #region iOS

	    public virtual string appleAppId
	    {
	        get
	        {
	            return  string.Empty;
	        }
            set
            {
            }
	    }
	    
	    #endregion iOS

	    #region Desktop

	    public virtual string steamAppId
	    {
	        get
	        {
	            return  string.Empty;
	        }
            set
            {
            }
	    }
	    
	    #endregion Desktop

        /// <summary>
        /// The currently selected target platform.
        /// </summary>
        public RuntimePlatform currentTargetPlatform
        {
            get { return Application.platform; }
        }

        public LbBuildTypes.BuildSocialNet currentSocialNet
        {
            get 
            {
                if(mCurrentSocialNet == LbBuildTypes.BuildSocialNet.DEFAULT)
                {
                    mCurrentSocialNet = DeduceCurrentSocialNet();
                }	
                return mCurrentSocialNet;
            }
            set 
            { 
                mCurrentSocialNet = value;
            }
        }

        public LbBuildTypes.BuildAppEnvironment currentEnvironment
        {
            get 
            {
                if(mCurrentEnvironment == LbBuildTypes.BuildAppEnvironment.DEFAULT)
                {
                    mCurrentEnvironment = DeduceCurrentEnvironment();
                }
                return mCurrentEnvironment;
            }
            set
            {
                mCurrentEnvironment = value;
            }
        }

        public string buildDate
        {
            get
            {
                if(!updatedFromFile)
                {
                    UpdateFromFile();
                }
                return mBuildDate;
            }
            private set
            {
                mBuildDate = value;
            }
        }

        public int buildCount
        {
            get
            {
                if(!updatedFromFile)
                {
                    UpdateFromFile();
                }
                return mBuildCount;
            }
            private set
            {
                mBuildCount = value;
            }
        }

        /// <summary>
        /// The path to the build info file.
        /// </summary>
        private string buildInfoPath
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The current date as a string, formatted in year-month-date.
        /// </summary>
        private string currentDateString
        {
            get { return string.Format("{0:yyMMdd}", DateTime.Now); }
        }

        // PRIVATE MEMBERS
        private static LbBuildTypes.BuildSocialNet mCurrentSocialNet;
        private LbBuildTypes.BuildAppEnvironment mCurrentEnvironment;
        private bool updatedFromFile = false;
        private string mBuildDate;
        private int mBuildCount;


        /// <summary>
        /// Forces validation of the assigned social network.
        /// </summary>
        public void ValidateCurrentSocialNet()
        {
            currentSocialNet = DeduceCurrentSocialNet();
            
        }

        /// <summary>
        /// Forces validation of the assigned environment.
        /// </summary>
        public void ValidateCurrentEnvironment()
        {
            currentEnvironment = DeduceCurrentEnvironment();
        }

        private LbBuildTypes.BuildSocialNet DeduceCurrentSocialNet()
        {
            #if DEV_1
            return LbBuildTypes.BuildSocialNet.NONE;
            #else
            return LbBuildTypes.BuildSocialNet.FACEBOOK;
            #endif

        }

        private LbBuildTypes.BuildAppEnvironment DeduceCurrentEnvironment()
        {
            #if DEV_1
            return LbBuildTypes.BuildAppEnvironment.DEV_1;
            #elif LIVE
            return LbBuildTypes.BuildAppEnvironment.LIVE;
            #elif DEV_2
            return LbBuildTypes.BuildAppEnvironment.DEV_2;
            #elif UNITY_EDITOR
            return LbBuildTypes.BuildAppEnvironment.DEV_2;
            #else
            return LbBuildTypes.BuildAppEnvironment.TEST;
            #endif
        }

        /// <summary>
        /// Updates build number from the build info file text file which is a string in the format of <current date>,<num build since date>
        /// </summary>
        private void UpdateFromFile()
        {
            if(!File.Exists(buildInfoPath))
            {
                // Set to base defaults
                buildDate = "000000";
                buildCount = 0;
            }
            else
            {
                TextAsset build_info = Resources.Load("AppInfo/build_info") as TextAsset;
                string inputInfo = build_info.text;
                string[] buildInfoParts = inputInfo.Split(new char[] {','});
                
                if(buildInfoParts.Length == 2)
                {
                    if(!string.IsNullOrEmpty(buildInfoParts[0]))
                    {
                        buildDate = buildInfoParts[0];
                    }
                    if(!string.IsNullOrEmpty(buildInfoParts[1]))
                    {
                        buildCount = int.Parse(buildInfoParts[1]);
                    }
                }
            }
            updatedFromFile = true;
        }
	}
}
