/* Stand-in for the ADLINK PCIS-DASK driver (PCI-Dask.dll, a device not on these machines):
 * a simulated chassis, read from the environment at each call.
 *   PCIDASK_CARDS   installed cards by type code, one a slot, e.g. "24,24,1"
 *   PCIDASK_AI_<n>  voltages at slot n's analog inputs from channel 0, e.g. "0,4.75"; unlisted channels read 0 V
 * Analog output writes are printed to standard error. Error codes are this stand-in's own. */
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_HANDLES 32
#define NO_SUCH_CARD -1
#define ALREADY_REGISTERED -2
#define NO_FREE_HANDLE -3
#define NOT_REGISTERED -4
#define VOLTAGE_OUT_OF_RANGE -5

static int slot_of[MAX_HANDLES]; /* slot + 1 per handle, 0 when free */

static int registered(unsigned short handle)
{
    return handle < MAX_HANDLES && slot_of[handle];
}

short Register_Card(unsigned short cardType, unsigned short cardNum)
{
    const char *p = getenv("PCIDASK_CARDS");
    int slot = 0, seen = 0;
    for (; p && *p; slot++) {
        if (strtol(p, NULL, 10) == cardType && seen++ == cardNum)
            break;
        if ((p = strchr(p, ',')))
            p++;
    }
    if (!p || !*p)
        return NO_SUCH_CARD;
    int free_handle = -1;
    for (int h = MAX_HANDLES - 1; h >= 0; h--) {
        if (slot_of[h] == slot + 1)
            return ALREADY_REGISTERED;
        if (!slot_of[h])
            free_handle = h;
    }
    if (free_handle < 0)
        return NO_FREE_HANDLE;
    slot_of[free_handle] = slot + 1;
    return (short)free_handle;
}

short Release_Card(unsigned short cardNumber)
{
    if (!registered(cardNumber))
        return NOT_REGISTERED;
    slot_of[cardNumber] = 0;
    return 0;
}

short AI_VReadChannel(unsigned short cardNumber, unsigned short channel, unsigned short adRange, double *voltage)
{
    *voltage = 0;
    if (!registered(cardNumber))
        return NOT_REGISTERED;
    char name[32];
    snprintf(name, sizeof name, "PCIDASK_AI_%d", slot_of[cardNumber] - 1);
    const char *p = getenv(name);
    for (int ch = 0; p && *p; ch++) {
        if (ch == channel) {
            *voltage = strtod(p, NULL);
            break;
        }
        if ((p = strchr(p, ',')))
            p++;
    }
    return 0;
}

short AO_VWriteChannel(unsigned short cardNumber, unsigned short channel, double voltage)
{
    if (!registered(cardNumber))
        return NOT_REGISTERED;
    if (!(fabs(voltage) <= 10))
        return VOLTAGE_OUT_OF_RANGE;
    fprintf(stderr, "PCI-Dask: slot %d AO channel %d = %g V\n", slot_of[cardNumber] - 1, channel, voltage);
    return 0;
}
