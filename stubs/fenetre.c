/* Stand-in for the two Windows console calls that ExecuterSansFenetre makes, GetConsoleWindow (kernel32)
   and ShowWindow (user32), so that it runs where there is no Windows. It only records whether the one
   console window is shown. */
typedef void *HWND;
typedef int BOOL;

static int fenetreConsole;
static BOOL estVisible = 1;

HWND GetConsoleWindow(void)
{
	return &fenetreConsole;
}

BOOL ShowWindow(HWND hWnd, int nCmdShow)
{
	BOOL etaitVisible = estVisible;
	if (hWnd == 0)
	{
		return 0;
	}
	estVisible = nCmdShow != 0;
	return etaitVisible;
}
