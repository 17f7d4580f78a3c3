namespace lantetra.Properties {
    
    // Stands in for the designer file of the lantetra settings, which is not in the tree. It must be
    // public: public UI classes hold it in protected fields. The colour values are placeholders taken
    // from hints in the code (monitor green 8CC63F, login error FF3333, inactive grey 7F7F7F).
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("14")]
        public double FontSize {
            get {
                return ((double)(this["FontSize"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF8CC63F")]
        public global::System.Windows.Media.Color ColorActive {
            get {
                return ((global::System.Windows.Media.Color)(this["ColorActive"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF000000")]
        public global::System.Windows.Media.Color ColorBlack {
            get {
                return ((global::System.Windows.Media.Color)(this["ColorBlack"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF404040")]
        public global::System.Windows.Media.Color ColorDarkGray {
            get {
                return ((global::System.Windows.Media.Color)(this["ColorDarkGray"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFFF3333")]
        public global::System.Windows.Media.Color ColorError {
            get {
                return ((global::System.Windows.Media.Color)(this["ColorError"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF7F7F7F")]
        public global::System.Windows.Media.Color ColorInactive {
            get {
                return ((global::System.Windows.Media.Color)(this["ColorInactive"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF333333")]
        public global::System.Windows.Media.Color ColorInactiveDark {
            get {
                return ((global::System.Windows.Media.Color)(this["ColorInactiveDark"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFFFFFFF")]
        public global::System.Windows.Media.Color ColorNeutral {
            get {
                return ((global::System.Windows.Media.Color)(this["ColorNeutral"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF8CC63F")]
        public global::System.Windows.Media.Color ColorOk {
            get {
                return ((global::System.Windows.Media.Color)(this["ColorOk"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFCC0000")]
        public global::System.Windows.Media.Color ColorRed {
            get {
                return ((global::System.Windows.Media.Color)(this["ColorRed"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFFFCC00")]
        public global::System.Windows.Media.Color ColorYellow {
            get {
                return ((global::System.Windows.Media.Color)(this["ColorYellow"]));
            }
        }
    }
}
