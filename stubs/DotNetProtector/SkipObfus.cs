// Stand-in for the obfuscator's marker attribute (PvLogiciels.DotNetProtector): it only marks code, it does nothing.
using System;

namespace PvLogiciels.DotNetProtector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public sealed class SkipObfus : Attribute
    {
    }
}
