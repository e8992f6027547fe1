namespace eQSLMaster.Properties {
    /// <summary>
    /// Strongly typed access to the images in Resources.resx.
    /// </summary>
    internal class Resources {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new System.Resources.ResourceManager("eQSLMaster.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap details {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("details");
            }
        }

        internal static System.Drawing.Bitmap down {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("down");
            }
        }

        internal static System.Drawing.Bitmap eye_closed {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("eye_closed");
            }
        }

        internal static System.Drawing.Bitmap eye_opened {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("eye_opened");
            }
        }

        internal static System.Drawing.Bitmap find {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("find");
            }
        }

        internal static System.Drawing.Bitmap flag {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("flag");
            }
        }

        internal static System.Drawing.Bitmap info {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("info");
            }
        }

        internal static System.Drawing.Bitmap listupdate {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("listupdate");
            }
        }

        internal static System.Drawing.Bitmap loading150 {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("loading150");
            }
        }

        internal static System.Drawing.Bitmap loading64 {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("loading64");
            }
        }

        internal static System.Drawing.Bitmap login {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("login");
            }
        }

        internal static System.Drawing.Bitmap logout {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("logout");
            }
        }

        internal static System.Drawing.Bitmap notloaded {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("notloaded");
            }
        }

        internal static System.Drawing.Bitmap offline {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("offline");
            }
        }

        internal static System.Drawing.Bitmap offurl {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("offurl");
            }
        }

        internal static System.Drawing.Bitmap online {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("online");
            }
        }

        internal static System.Drawing.Bitmap onurl {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("onurl");
            }
        }

        internal static System.Drawing.Bitmap qslupdate {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("qslupdate");
            }
        }

        internal static System.Drawing.Bitmap reload {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("reload");
            }
        }

        internal static System.Drawing.Bitmap savea {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("savea");
            }
        }

        internal static System.Drawing.Bitmap saveadif {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("saveadif");
            }
        }

        internal static System.Drawing.Bitmap savei {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("savei");
            }
        }

        internal static System.Drawing.Bitmap saveqsl {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("saveqsl");
            }
        }

        internal static System.Drawing.Bitmap settings {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("settings");
            }
        }
    }
}
