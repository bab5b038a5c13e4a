/*
 * Stand-in for user32.dll under Mono on Linux: the two calls the program makes to let a
 * borderless window be dragged by its header. There is no Win32 window manager here, so they
 * do nothing. Mono finds this as user32 when libuser32.so is on LD_LIBRARY_PATH.
 */

int ReleaseCapture(void)
{
    return 1;
}

int SendMessage(void *hWnd, int msg, int wParam, int lParam)
{
    return 0;
}
