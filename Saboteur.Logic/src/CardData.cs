using System;

namespace Saboteur.Logic
{
    // Card types.

    /// <summary>
    /// Board path whether closed or open for the lower player.
    /// </summary>
    [Flags]
    public enum BoardPath
    {
        NoPath,

        Left = 1,
        Top = 2,
        Right = 4,
        Bottom = 8,
        Center = 16,

        AllDeadEnds = 15,
        AllPaths = 31,
    }

    public enum BoardPathItem
    {
        Stairway,
        Gem,
        GreenDoor,
        BlueDoor,
        Gold,
        Rocks
    }

    /// <summary>
    /// Card suit: instrument, dead end, path, repair, sabotage or special .
    /// </summary>
    public enum CardSuit
    {
        Path,
        DeadEnd,
        Sabotage,
        Repair,
        Special,
        Finish,
        Role,
    }

    /// <summary>
    /// Digging instrument.
    /// </summary>
    [Flags]
    public enum Instrument
    {
        Lamp = 1,
        Pike = 2,
        Truck = 4,
        /// <summary>
        /// Marks a card that breaks the tools it names rather than repairing them.
        /// </summary>
        Sabotage = 8,

        /// <summary>
        /// All three working tools; Sabotage is not part of it.
        /// </summary>
        All = Lamp | Pike | Truck,
    }

    /// <summary>
    /// Dwarf role.
    /// </summary>
    public enum Role
    {
        Digger,
        Saboteur,

        // Only for deluxe set:
        BlueDigger,
        GreenDigger,
        Boss,
        Trader,
        Geologist,
    }

    public enum BoardAction
    {
        Rockfall,
        Map
    }

    /// <summary>
    /// Saboteur game rules mode.
    /// </summary>
    public enum RulesMode
    {
        Standard,
        Deluxe
    }
}
