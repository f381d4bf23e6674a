/*
 * String tags naming where a startup entry was found: registry Run and RunOnce keys, startup
 * folders, scheduled tasks, services, Winlogon and policy.
 */
namespace AtlasStartupWpf {
    public static class Src
    {
        public const string HkcuRun   = "HKCU_RUN";
        public const string HkcuRunOnce = "HKCU_RUNONCE";
        public const string HklmRun   = "HKLM_RUN";
        public const string HklmRunOnce = "HKLM_RUNONCE";
        public const string HklmRun32 = "HKLM_RUN32";
        public const string HklmRunOnce32 = "HKLM_RUNONCE32";
        /// <summary>
        /// KeyNameForApproved strips the path only for these two folder tags.
        /// </summary>
        public const string FolderUser = "FOLDER_USER";
        public const string FolderAll  = "FOLDER_ALL";
        public const string Task       = "TASK";
        public const string Service    = "SERVICE";
        public const string Winlogon   = "WINLOGON";
        public const string Policy     = "POLICY";
    }
}
