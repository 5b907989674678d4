/*
 * Stand-in for the one kernel32 function that Torritix.UnifiedAgent.Common calls; this host has no
 * kernel32. The handle it takes is a process id (see ProcessWrapper in stubs/Torritix.Client.Framework),
 * and the image path comes from /proc/<id>/exe. Mono calls the A form for CharSet.Auto, so the path
 * goes back as UTF-8 bytes.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <unistd.h>

int QueryFullProcessImageNameA(intptr_t process, int flags, char *name, int *size)
{
    char link[64];
    ssize_t length;

    (void)flags;
    if (name == NULL || size == NULL || *size <= 0) {
        errno = EINVAL;
        return 0;
    }

    snprintf(link, sizeof link, "/proc/%ld/exe", (long)process);
    length = readlink(link, name, (size_t)*size);
    if (length < 0) {
        return 0;
    }
    if (length >= *size) {
        errno = ERANGE;
        return 0;
    }

    name[length] = '\0';
    *size = (int)length;
    return 1;
}
