/*
 * Lists the slot machine's states, from standby through initialization and rolling to each reel
 * stopping.
 */
namespace JALRERA.Slot
{
    /// <summary>
    /// スロットマシンの状態
    /// </summary>
    public enum MachineState
    {
        Standby,
        Initialize,
        Initialized,
        Wait,
        StartWait,
        Start,
        Rolling,
        FirstStoped,
        SeccondStoped,
        ThirdStoped,
        AllStoped,
    }
}
