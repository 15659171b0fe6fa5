/* launcher.c - stands in, on Linux, for the hotkey service's own BriririxService.exe: Windows finds the service
 * by that process name, while under Mono every program is named after the runtime. stubs/setup.sh builds this
 * as bin/BriririxService.exe (the service's assembly is kept as BriririxService.managed.exe, named by MANAGED):
 * it runs the assembly under mono as its child, which dies with it, and exits with the child's status. */
#include <signal.h>
#include <stdlib.h>
#include <sys/prctl.h>
#include <sys/wait.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    char **args = calloc(argc + 2, sizeof(char *));
    args[0] = "mono";
    args[1] = MANAGED;
    for (int i = 1; i < argc; i++) args[i + 1] = argv[i];
    pid_t child = fork();
    if (child == 0) {
        prctl(PR_SET_PDEATHSIG, SIGKILL);        /* stopping the service stops the runtime too */
        execvp("mono", args);
        _exit(127);
    }
    int status = 0;
    waitpid(child, &status, 0);
    return WIFEXITED(status) ? WEXITSTATUS(status) : 1;
}
