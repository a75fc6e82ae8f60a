using UnityEngine;

namespace LbBuildConfig
{
    /// <summary>
    /// Contains all of the project's build configuration information in a single place.
    /// </summary>
    public class LbBuildConfigSingleton<T> : LbBuildConfigDesc where T : LbBuildConfigDesc, new()
    {
        /// <summary>
        /// Retrieves the current instance of LbBuildConfig.
        /// </summary>
        public static LbBuildConfigDesc Instance
        {
            get
            {
                if(ms_instance == null)
                {
                    ms_instance = new T();
                }

                return ms_instance;
            }
        }

        /// <summary>
        /// Our project's instance of LbBuildConfig.
        /// </summary>
        static private T ms_instance;

    }

} // LbBuildConfig namespace
