namespace LbBuildConfig
{
    /// <summary>
    /// The kinds of build the project can be made as.
    /// </summary>
    public static class LbBuildTypes
    {
        public enum BuildSocialNet
        {
            DEFAULT,
            NONE,
            FACEBOOK,
        }

        public enum BuildAppEnvironment
        {
            DEFAULT,
            DEV_1,
            DEV_2,
            TEST,
            LIVE,
        }
    }

} // LbBuildConfig namespace
