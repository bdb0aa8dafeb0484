/*
 * Keeps a registry value's location together with the last value read from it, and reports changes
 * by polling. Each ChekValueChanged call reads the value again through
 * RegHelpers.ReadRegistryValue and updates Value when it differs or is gone. Equality and hashing
 * use only the location fields, with strings compared without case, so an instance matches the
 * same way in a set or dictionary however Value changes. Copy carries over Value too.
 */
namespace BrineLia
{
    using Microsoft.Win32;
    using System;

    // Helper Class to Registry work

    public class RegistryWatcherParams : IEquatable<RegistryWatcherParams>
    {
        public readonly string _rootDir;
        public readonly string _regSubPath;
        public readonly string _name;
        public readonly bool _localMachine;
        public readonly bool? _isReg64;
        /// <summary>
        /// The two parts are joined as given, with no separator added between them.
        /// </summary>
        public string Reg_full_path { get { return _rootDir + _regSubPath; } }
        public object Value { get; private set; }
        public RegistryWatcherParams(string rootDir, string regSubPath, string name, bool localMachine = false, bool? isReg64 = null)
        {
            _rootDir = rootDir;
            _regSubPath = regSubPath;
            _name = name;
            _localMachine = localMachine;
            _isReg64 = isReg64;
        }
        public RegistryWatcherParams(RegistryWatcherParams rwp)
        {
            _rootDir = rwp._rootDir;
            _regSubPath = rwp._regSubPath;
            _name = rwp._name;
            _localMachine = rwp._localMachine;
            _isReg64 = rwp._isReg64;
            Value = rwp.Value;
        }
        public RegistryWatcherParams Copy()
        {
            return new RegistryWatcherParams(this);
        }
        /// <summary>
        /// Value starts null, so the first successful read of a non-null value reports a change. A
        /// failed read counts as a change only when a value was held before, and it clears that
        /// value.
        /// </summary>
        public bool ChekValueChanged()
        {
            if (RegHelpers.ReadRegistryValue(_rootDir, _regSubPath, _name, out object newVal, _localMachine, _isReg64))
            {
                // Boxed values compare by value, and arrays such as REG_BINARY or REG_MULTI_SZ
                // element by element.
                if (!System.Collections.StructuralComparisons.StructuralEqualityComparer.Equals(Value, newVal))
                {
                    Value = newVal;
                    return true;
                }
            }
            else if (Value != null)
            {
                Value = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// _isReg64 matches only when both are null or both hold the same bool; the null check
        /// guards the .Value reads, since HasValue has already agreed by then.
        /// </summary>
        public bool Equals(RegistryWatcherParams other)
        {
            return other != null &&
                    string.Equals(_rootDir, other._rootDir, StringComparison.InvariantCultureIgnoreCase) &&
                    string.Equals(_regSubPath, other._regSubPath, StringComparison.InvariantCultureIgnoreCase) &&
                    string.Equals(_name, other._name, StringComparison.InvariantCultureIgnoreCase) &&
                    Equals(_localMachine, other._localMachine) &&
                    Equals(_isReg64.HasValue, other._isReg64.HasValue) &&
                    (_isReg64 == null || Equals(_isReg64.Value, other._isReg64.Value));
        } 
        /// <summary>
        /// Anything that is not a RegistryWatcherParams, null included, falls to object reference
        /// equality and so returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null && obj is RegistryWatcherParams)
                return Equals((RegistryWatcherParams)obj);
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            // Multiply-by-31 accumulation; null strings and a null _isReg64 are skipped rather
            // than hashed. Strings hash ignoring case, as Equals compares them.
            int val = 0;
            if (_rootDir != null)
                val = val * 31 + StringComparer.InvariantCultureIgnoreCase.GetHashCode(_rootDir);
            if (_regSubPath != null)
                val = val * 31 + StringComparer.InvariantCultureIgnoreCase.GetHashCode(_regSubPath);
            if (_name != null)
                val = val * 31 + StringComparer.InvariantCultureIgnoreCase.GetHashCode(_name);
            val = val * 31 + _localMachine.GetHashCode();
            // Value is left out, as in Equals, so ChekValueChanged never changes the hash.
            if (_isReg64 != null)
                val = val * 31 + _isReg64.GetHashCode();
            return val;
        }
    }
}
