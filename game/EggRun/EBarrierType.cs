/*
 * Names the obstacle kinds with implicit values in declaration order, so Barrier_05 follows
 * Pusher_01 with value 8.
 */
namespace EggRun {
    public enum EBarrierType {
        Barrier_01,
        Barrier_02,
        Barrier_03,
        Barrier_04,
        Ladder_01,
        GateSimple,
        GatesComplex,
        Pusher_01,
        Barrier_05,
        Barrier_06,
        Barrier_07,
        Blower,
        Bridge,
        PlateRamp,
        Plate,
        Ramp,
    }
}
