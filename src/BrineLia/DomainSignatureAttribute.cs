using System;

namespace BrineLia
{
    /// <summary>
    /// Names the values a property may take.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DomainSignatureAttribute : Attribute
    {
        public string[] Values { get; set; }
    }
}
