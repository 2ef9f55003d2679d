/*
 * Stand-in for the Windows user32.dll, built as libuser32.so so that Mono finds it for
 * DllImport("user32.dll"). It only gives FormMain's system-menu calls something to run:
 * there is no system menu to edit under Mono, so each call does nothing and reports success.
 */

void *GetSystemMenu(void *hWnd, int bRevert)
{
    return hWnd;
}

int RemoveMenu(void *hMenu, int uPosition, int uFlags)
{
    return 1;
}

int AppendMenu(void *hMenu, int uFlags, int uIDNewItem, const char *lpNewItem)
{
    return 1;
}

int InsertMenu(void *hMenu, int uPosition, int uFlags, int uIDNewItem, const char *lpNewItem)
{
    return 1;
}
