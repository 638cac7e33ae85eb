/*
 * States, pause causes and plan tiers shared across the program's typing code.
 */
namespace TypeFlow {
    public enum EngineState { Idle, Countdown, Typing, Paused, Done, Stopped }
    public enum PauseReason { None, User, OwnWindow, TargetLost }
    public enum Plan { None, Bas, Plus, Full }
}
