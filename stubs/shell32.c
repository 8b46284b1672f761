/* Plain stand-in for the Windows shell's ShellExecute (ANSI strings) outside Windows: it prints
   the verb and the file on one line and answers above 32, as the shell does when it accepts a
   request. Built into libshell32.so beside ClearData.exe. */
#include <stdio.h>

int ShellExecuteA(void *hwnd, const char *op, const char *file, const char *params, const char *dir, int show)
{
    printf("ShellExecute %s %s\n", op ? op : "open", file ? file : "");
    fflush(stdout);
    return 42;
}
