/*
 * Declares two COM event delegate types for the web browser, matched by TypeIdentifier GUID and
 * name for type equivalence. One receives document-complete notifications with a dispatch object
 * and URL; the other receives quit notifications.
 */
namespace SHDocVw
{
#region Using Directives

using System.Runtime.InteropServices;

#endregion

[TypeIdentifier("eab22ac0-30c1-11cf-a7eb-0000c05bae0b", "SHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler")]
public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In, MarshalAs(UnmanagedType.Struct)] ref object URL);

[TypeIdentifier("eab22ac0-30c1-11cf-a7eb-0000c05bae0b", "SHDocVw.DWebBrowserEvents2_OnQuitEventHandler")]
public delegate void DWebBrowserEvents2_OnQuitEventHandler();

} // SHDocVw
