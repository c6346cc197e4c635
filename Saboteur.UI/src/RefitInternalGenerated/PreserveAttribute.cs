/*
 * Declares an attribute with two public bool fields, AllMembers and Conditional, that can mark
 * classes, structs, enums, constructors, methods, properties, fields, events, interfaces and
 * delegates. It holds no logic, so any effect depends on tools that look for it.
 */
using System;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable
namespace Saboteur.UI.RefitInternalGenerated
{
    [ExcludeFromCodeCoverage]
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field | global::System.AttributeTargets.Event | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Delegate)]
    sealed class PreserveAttribute : global::System.Attribute
    {
        //
        // Fields
        //
        public bool AllMembers;

        public bool Conditional;
    }
}
#pragma warning restore
