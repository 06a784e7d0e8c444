/*
 * Names device events 0 to 6: a beep, plus Red and Green variants with On and Off.
 */
using AxZKFPEngXControl;

namespace Zalledor.Services.Biometric.ZK
{
    enum eDeviceEvent {
        Beep = 0,
        Red = 1,
        Green = 2,
        RedOn = 3,
        RedOff= 4,
        GreenOn = 5,
        GreenOff = 6,
    }
}
