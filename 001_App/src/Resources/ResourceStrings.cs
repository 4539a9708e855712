/*
 * Holds a lazily created ResourceManager and a settable culture, both static and shared by every
 * caller. Manager looks up resources by its base name in the assembly that contains this class.
 */
namespace Resources
{
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class ResourceStrings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ResourceStrings()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager Manager
        {
            get
            {
				// The manager is built on the first Manager access and reused after that.
				if ( object.ReferenceEquals( resourceMan, null ) )
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager( "\u3000.\u3000", typeof( ResourceStrings ).Assembly );
					resourceMan = temp;
				}
				return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                // Null until a caller assigns a culture, because the field has no initializer.
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
    }
}
