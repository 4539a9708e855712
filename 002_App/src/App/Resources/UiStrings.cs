namespace App.Resources
{
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode ("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class UiStrings
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal UiStrings ()
        {
        }

        [System.ComponentModel.EditorBrowsable (System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManagerInstance
        {
            get
            {
                if (object.ReferenceEquals (resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager ("\u3000\u3000  .\u3000", typeof (UiStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable (System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string HeaderCode
        {
            get
            {
                return ResourceManagerInstance.GetString ("shs", resourceCulture);
            }
        }

        internal static string HeaderName
        {
            get
            {
                return ResourceManagerInstance.GetString ("sht", resourceCulture);
            }
        }

        internal static string HeaderMarket
        {
            get
            {
                return ResourceManagerInstance.GetString ("shv", resourceCulture);
            }
        }

        internal static string ButtonText
        {
            get
            {
                return ResourceManagerInstance.GetString ("shw", resourceCulture);
            }
        }
    }
}
