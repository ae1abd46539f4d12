using System;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

//Sign Assembly
#region Sign Assembly
[assembly:AssemblyKeyFileAttribute(@"Resources\StrongName.snk")]
#endregion

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly:AssemblyTitle("RenteTo Common Library")]
[assembly: AssemblyCompany("RenteTo, Inc.")]
[assembly: AssemblyCopyright("Copyright © 2009-2012 RenteTo, Inc.")]
[assembly: AssemblyTrademark("")]
[assembly:AssemblyProduct("The most efficient way to develop line-of-business applications.")]
[assembly: AssemblyDescription("The purpose of this library is to simply it easier to develop your application.")]
[assembly:AssemblyFileVersion("2.0.371.0")]

[assembly: AssemblyCulture("")]
[assembly: NeutralResourcesLanguageAttribute("")]
[assembly: ComVisible(false)]
[assembly: CLSCompliant(true)]
[assembly: AllowPartiallyTrustedCallers]
//
// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//

#region Assembly Version

 
[assembly: AssemblyVersion("1.0.0.0")]
#endregion
