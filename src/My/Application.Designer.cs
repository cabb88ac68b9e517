#pragma warning disable 1591

namespace Doubleback.My {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal class MyApplication : global::Microsoft.VisualBasic.ApplicationServices.ConsoleApplicationBase {
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public MyApplication() {
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal class MyComputer : global::Microsoft.VisualBasic.Devices.Computer {
        
        [global::System.Diagnostics.DebuggerHiddenAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        public MyComputer() {
        }
    }

    internal static class MyProject {
        
        private static MyApplication m_Application;
        
        internal static MyApplication Application {
            get {
                if (m_Application == null) {
                    m_Application = new MyApplication();
                }
                return m_Application;
            }
        }
    }
}
#pragma warning restore 1591
