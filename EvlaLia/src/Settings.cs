/*
 * Flag enums whose members combine by bitwise OR. The kind flags' Default is Access | Assign |
 * InstantiatedWithFixedConstructorSignature, value 7, and WithMembers is Itself | Members, value
 * 3.
 */
using System;

namespace EvlaLia {
    [Flags]
    public enum ImplicitUseKindFlags {
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }

    [Flags]
    public enum ImplicitUseTargetFlags {
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members
    }
}
