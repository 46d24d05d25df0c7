using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace LORDETRA.My.Resources
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), DebuggerNonUserCode, global::Microsoft.VisualBasic.HideModuleName]
    internal sealed class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("VR.Resources", typeof(Resources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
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
        
        internal static Bitmap Bathroom
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("Bathroom", resourceCulture);
            }
        }
        
        internal static Bitmap Bedroom
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("Bedroom", resourceCulture);
            }
        }
        
        internal static string Faces
        {
            get
            {
                return ResourceManager.GetString("Faces", resourceCulture);
            }
        }
        
        internal static string FacesB
        {
            get
            {
                return ResourceManager.GetString("FacesB", resourceCulture);
            }
        }
        
        internal static string FacesFR
        {
            get
            {
                return ResourceManager.GetString("FacesFR", resourceCulture);
            }
        }
        
        internal static string FacesS
        {
            get
            {
                return ResourceManager.GetString("FacesS", resourceCulture);
            }
        }
        
        internal static Bitmap Kitchen
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("Kitchen", resourceCulture);
            }
        }
        
        internal static string Plans
        {
            get
            {
                return ResourceManager.GetString("Plans", resourceCulture);
            }
        }
        
        internal static string PlansB
        {
            get
            {
                return ResourceManager.GetString("PlansB", resourceCulture);
            }
        }
        
        internal static string PlansS
        {
            get
            {
                return ResourceManager.GetString("PlansS", resourceCulture);
            }
        }
        
        internal static string str1182
        {
            get
            {
                return ResourceManager.GetString("str1182", resourceCulture);
            }
        }
        
        internal static string str1183
        {
            get
            {
                return ResourceManager.GetString("str1183", resourceCulture);
            }
        }
        
        internal static string str1184
        {
            get
            {
                return ResourceManager.GetString("str1184", resourceCulture);
            }
        }
        
        internal static string str1185
        {
            get
            {
                return ResourceManager.GetString("str1185", resourceCulture);
            }
        }
        
        internal static string str1186
        {
            get
            {
                return ResourceManager.GetString("str1186", resourceCulture);
            }
        }
        
        internal static string str1187
        {
            get
            {
                return ResourceManager.GetString("str1187", resourceCulture);
            }
        }
        
        internal static string str1188
        {
            get
            {
                return ResourceManager.GetString("str1188", resourceCulture);
            }
        }
        
        internal static string str1189
        {
            get
            {
                return ResourceManager.GetString("str1189", resourceCulture);
            }
        }
        
        internal static string str1190
        {
            get
            {
                return ResourceManager.GetString("str1190", resourceCulture);
            }
        }
        
        internal static string str1191
        {
            get
            {
                return ResourceManager.GetString("str1191", resourceCulture);
            }
        }
        
        internal static string str1192
        {
            get
            {
                return ResourceManager.GetString("str1192", resourceCulture);
            }
        }
        
        internal static string str1193
        {
            get
            {
                return ResourceManager.GetString("str1193", resourceCulture);
            }
        }
        
        internal static Bitmap VRBathroom
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("VRBathroom", resourceCulture);
            }
        }
        
        internal static Bitmap VRBedroom
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("VRBedroom", resourceCulture);
            }
        }
        
        internal static Bitmap VRKitchen
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("VRKitchen", resourceCulture);
            }
        }
    }
}
