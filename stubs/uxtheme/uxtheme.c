/* Stand-in for Windows' uxtheme.dll, which Mono does not have. VisualStyle.SetExplorerTheme calls
   SetWindowTheme when the main window loads; this answers S_OK and changes nothing. */
int SetWindowTheme(void *window, const void *subAppName, const void *subIdList)
{
    (void)window;
    (void)subAppName;
    (void)subIdList;
    return 0;
}
