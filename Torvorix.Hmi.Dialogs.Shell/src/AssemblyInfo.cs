using System;
using System.Runtime.InteropServices;
using System.Resources;

[assembly: CLSCompliant(true)]
[assembly: NeutralResourcesLanguage("en")]

[assembly: System.Runtime.InteropServices.ComVisible(false)]
