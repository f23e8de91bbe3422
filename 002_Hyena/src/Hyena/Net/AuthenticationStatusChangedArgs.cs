/*
 * Carries an old and a new `AuthenticationStatus`, plus optional error text, for authentication
 * status-change events.
 */
using System;
using Hyena.Net.OAuth;

namespace Hyena.Net {
    public class AuthenticationStatusChangedArgs : EventArgs {
        public AuthenticationStatusChangedArgs () : base ()
        {
        }
    
        public AuthenticationStatus NewStatus {
            get; set;
        }
        
        public AuthenticationStatus OldStatus {
            get; set;
        }
        
        public string Error {
        	get; set;
        }
    }
}
