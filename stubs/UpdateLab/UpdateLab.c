/* Stand-in for the maker's native updater UpdateLab.dll, which can't be had here.
 * Built as libUpdateLab.so beside the mail sender, where Mono finds it for "UpdateLab.dll".
 * It finds no update and returns. */
#include <stdint.h>

void CheckUpdateV2W(void *handle, const uint16_t *checkUrl, const uint16_t *basePath,
                    const uint16_t *mainProgramName, const uint16_t *restartProgramName,
                    const uint16_t *restartParam, int forcedUpdate, int shutdownProgram,
                    int autoComplete)
{
}
