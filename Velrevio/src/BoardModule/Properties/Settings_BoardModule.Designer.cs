namespace Velrevio.BoardModule.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed partial class Settings_BoardModule : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings_BoardModule defaultInstance = ((Settings_BoardModule)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings_BoardModule())));
        
        public static Settings_BoardModule Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DisableSimulateAnimations 
        {
            get 
            {
                return ((bool)(this["DisableSimulateAnimations"]));
            }
        }
    }
}
