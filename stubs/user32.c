/* Stand-in for Windows' user32.dll, which Mono lacks: Send.SetHintText calls SendMessage
   (EM_SETCUEBANNER) on every load. Built as libuser32.so beside BT_Mesh.exe; it does nothing
   and returns 0, so the grey hint text that Send also puts in the box is what shows. */
int SendMessage(void *hWnd, int msg, int wParam, void *lParam)
{
    return 0;
}
