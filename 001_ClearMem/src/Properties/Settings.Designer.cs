namespace ClearMem.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.5.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        public Settings()
        {
        }

        private static Settings defaultInstance = ((Settings)(Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValue("00:00:10")]
        public global::System.Windows.Duration MemoryDelayTime {
            get {
                return ((global::System.Windows.Duration)(this["MemoryDelayTime"]));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValue("00:00:01")]
        public global::System.TimeSpan MemoryRefreshInterval {
            get {
                return ((global::System.TimeSpan)(this["MemoryRefreshInterval"]));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValue("00:05:00")]
        public global::System.TimeSpan MemoryAveragingTime {
            get {
                return ((global::System.TimeSpan)(this["MemoryAveragingTime"]));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValue("00:00:30")]
        public global::System.TimeSpan MemoryAverageRefreshInterval {
            get {
                return ((global::System.TimeSpan)(this["MemoryAverageRefreshInterval"]));
            }
        }
    }
}
