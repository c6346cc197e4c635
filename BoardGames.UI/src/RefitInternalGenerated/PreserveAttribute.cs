/*
 * Declares an internal marker attribute with no behavior of its own, only two public boolean flags
 * for whoever reads it; it can be placed on classes, structs, interfaces, enums, delegates,
 * constructors, methods, properties, fields and events.
 */
namespace BoardGames.UI.RefitInternalGenerated {
    using System;
    using System.Diagnostics.CodeAnalysis;
    
    
    /// <summary>
    /// Coverage tools skip this type.
    /// </summary>
    [ExcludeFromCodeCoverage()]
    [AttributeUsage((AttributeTargets.Class | 
                    (AttributeTargets.Constructor | 
                    (AttributeTargets.Delegate | 
                    (AttributeTargets.Enum | 
                    (AttributeTargets.Event | 
                    (AttributeTargets.Field | 
                    (AttributeTargets.Interface | 
                    (AttributeTargets.Method | 
                    (AttributeTargets.Property | AttributeTargets.Struct))))))))))]
    internal sealed class PreserveAttribute : System.Attribute {
        
        /// <summary>
        /// Both flags default to false when not set in the attribute usage.
        /// </summary>
        public bool AllMembers;
        
        public bool Conditional;
    }
}
