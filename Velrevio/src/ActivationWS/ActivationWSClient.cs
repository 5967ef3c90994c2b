namespace Velrevio.ActivationWS {
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ActivationWSClient : System.ServiceModel.ClientBase<IActivationWS>, IActivationWS {
        
        public ActivationWSClient() {
        }
        
        public ActivationWSClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ActivationWSClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ActivationWSClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ActivationWSClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void ImportTypes(Velrevio.ActivationWS.ActivationError enErr1) {
            base.Channel.ImportTypes(enErr1);
        }
        
        public byte[] ActivateLicense(byte[] licenseRequest, string note) {
            return base.Channel.ActivateLicense(licenseRequest, note);
        }
    }
}
