/*
 * Declares a sealed attribute with no logic, only two public bool fields. It can be placed on
 * classes, members, delegates, enums, interfaces and structs, and is itself excluded from code
 * coverage.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace BoardGames.App.RefitInternalGenerated
{
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Struct)]
    sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;

        public bool Conditional;
    }
}
