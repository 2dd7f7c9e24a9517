/*
 * Stand-in for the global-memory calls of Windows' kernel32.dll (GlobalAlloc, GlobalLock,
 * GlobalUnlock, GlobalFree), built with gcc as libkernel32.so. Handles are small integers
 * (1 to MAX_BLOCKS), so they fit a 32-bit TWAIN HANDLE item; GlobalLock gives the memory's address.
 */
#include <stdint.h>
#include <stdlib.h>

#define MAX_BLOCKS 256
#define GMEM_ZEROINIT 0x0040

static void *blocks[MAX_BLOCKS + 1];
static int locks[MAX_BLOCKS + 1];

static int valid(intptr_t handle)
{
    return handle > 0 && handle <= MAX_BLOCKS && blocks[handle] != NULL;
}

intptr_t GlobalAlloc(unsigned int flags, size_t bytes)
{
    for (intptr_t handle = 1; handle <= MAX_BLOCKS; handle++) {
        if (blocks[handle] == NULL) {
            blocks[handle] = (flags & GMEM_ZEROINIT) ? calloc(1, bytes ? bytes : 1) : malloc(bytes ? bytes : 1);
            locks[handle] = 0;
            return blocks[handle] ? handle : 0;
        }
    }
    return 0;
}

void *GlobalLock(intptr_t handle)
{
    if (!valid(handle))
        return NULL;
    locks[handle]++;
    return blocks[handle];
}

int GlobalUnlock(intptr_t handle)
{
    if (!valid(handle) || locks[handle] == 0)
        return 0;
    return --locks[handle] > 0;
}

intptr_t GlobalFree(intptr_t handle)
{
    if (!valid(handle))
        return handle;
    free(blocks[handle]);
    blocks[handle] = NULL;
    locks[handle] = 0;
    return 0;
}
