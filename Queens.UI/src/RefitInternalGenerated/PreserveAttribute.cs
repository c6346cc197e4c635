/*
 * Declares an attribute that can be applied to classes, constructors, delegates, enums, events,
 * fields, interfaces, methods, properties and structs. It carries two boolean flags and is
 * excluded from code coverage.
 */
namespace Queens.UI.RefitInternalGenerated {
    using System;
    
    
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
    [global::System.AttributeUsageAttribute(global::System.AttributeTargets.Class | global::System.AttributeTargets.Constructor 
                    | global::System.AttributeTargets.Delegate | global::System.AttributeTargets.Enum 
                    | global::System.AttributeTargets.Event | global::System.AttributeTargets.Field 
                    | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Method 
                    | global::System.AttributeTargets.Property | global::System.AttributeTargets.Struct)]
    sealed class PreserveAttribute : global::System.Attribute {
        
        /// <summary>
        /// Both flags are public fields that stay false unless they are set where the attribute is
        /// applied.
        /// </summary>
        public bool AllMembers;
        
        public bool Conditional;
    }
}
