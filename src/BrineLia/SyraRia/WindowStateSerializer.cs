namespace BrineLia.SyraRia
{
    /// <summary>
    /// Loads saved window placement in the constructor and writes it back with Save. Each value is
    /// stored as a string under a name built by GetNameSettings.
    /// </summary>
    public abstract class WindowStateSerializer
    {
        /// <summary>
        /// Save sizew vindows in registry
        /// </summary>
        /// <param name="regSubPath">Main registry path </param>
        /// <param name="prefixName">Prefix name for this settings.
        /// Example: if prefix name "DictionariesWindow" then key name in registry
        /// would DictionariesWindow_SettingsName.Height,  DictionariesWindow_SettingsName.Width etc 
        /// That prefix Name necessary if application use several differencve WindowStateSerializer for one registry path.
        /// If prefix name is empty then will use just SettingsName.Height, SettingsName.Width
        /// </param>
        /// <param name="isResized">Save size screen</param> 
        /// <param name="isStateChanged">Save state of windows</param> 
        /// <param name="isLocations">Save locations of windows</param>
        protected WindowStateSerializer(string regSubPath, string prefixName, bool isResized = true, bool isStateChanged = true, bool isLocations = true)
        {
            RegSubPath = regSubPath;
            PrefixName = prefixName;

            IsResized = isResized;
            IsStateChanged = isStateChanged;
            IsLocations = isLocations;

            // Load runs in the base constructor, before any derived constructor body, so derived
            // setters for Top, Left and the others must not rely on derived fields set later.
            Load();
        }


        #region Settings name
        /// <summary>
        ///  Defined name in registery
        /// </summary>
        enum TypeSettingsName
        {
            Top,
            Left,
            Height,
            Width,
            WindowState,
        }

        string RegSubPath { get; set; }
        /// <summary>
        /// Prefix name for this settings.
        /// Example: if prefix name "DictionariesWindow" then key name in registry
        /// would DictionariesWindow_SettingsName.Height,  DictionariesWindow_SettingsName.Width etc 
        /// That prefix Name necessary if application use several differencve WindowStateSerializer for one registry path.
        /// If prefix name is empty then will use just SettingsName.Height, SettingsName.Width
        /// </summary>
        string PrefixName { get; set; }


        /// <summary>
        /// Disabel or enable save size of the windows
        /// </summary>
        protected bool IsResized { get; set; }

        /// <summary>
        /// Disabel or enable save state of the windows
        /// </summary>
        protected bool IsStateChanged { get; set; }
        /// <summary>
        /// Disabel or enable save location of the windows
        /// </summary>
        protected bool IsLocations { get; set; }


        string GetNameSettings(TypeSettingsName type)
        {
            string pre = "";
            if (!string.IsNullOrWhiteSpace(PrefixName))
            {
                pre = string.Format("{0}_", PrefixName);
            }
            // Example: prefix "Main" gives "Main_Height"; a null or blank prefix gives "Height".
            return string.Format("{0}{1}",pre, type.ToString());
        }

        #endregion Settings name


        #region Load settings

        /// <summary>
        /// Top location of the window
        /// </summary>
        public abstract int? Top { get; protected set; }

        /// <summary>
        /// Left location of the window
        /// </summary>
        public abstract int? Left { get; protected set; }

        public abstract int? Height { get; protected set; }

        public abstract int? Width { get; protected set; }

        public abstract TypeState? State { get; protected set; }


        protected void Load()
        {
            // strValue and val are reused for every key, so each read must succeed and parse on
            // its own before its value is assigned.
            string strValue = string.Empty;
            int val = 0;
            if (IsLocations)
            {
                if (RegHelpers.ReadRegistryString(RegSubPath, GetNameSettings(TypeSettingsName.Top), ref strValue) && int.TryParse(strValue, out val))
                {
                    Top = val;
                }

                if (RegHelpers.ReadRegistryString(RegSubPath, GetNameSettings(TypeSettingsName.Left), ref strValue) && int.TryParse(strValue, out val))
                {
                    Left = val;
                }
            }

            if (IsResized)
            {
                // Saved sizes of 30 or less are ignored, so a collapsed window is not restored at
                // an unusable size.
                if (RegHelpers.ReadRegistryString(RegSubPath, GetNameSettings(TypeSettingsName.Height), ref strValue) && int.TryParse(strValue, out val) && val > 30)
                {
                    Height = val;
                }

                if (RegHelpers.ReadRegistryString(RegSubPath, GetNameSettings(TypeSettingsName.Width), ref strValue) && int.TryParse(strValue, out val) && val > 30)
                {
                    Width = val;
                }
            }

            if (IsStateChanged)
            {
                if (RegHelpers.ReadRegistryString(RegSubPath, GetNameSettings(TypeSettingsName.WindowState), ref strValue) && int.TryParse(strValue, out val))
                {
                    // The stored integer is cast to TypeState without a range check.
                    State = (TypeState)val;
                }
            }
            
        }

        #endregion  Load settings

        #region Save settings
        /// <summary>
        /// Save some setting in registry 
        /// </summary>
        protected void Save()
        {
            if (IsLocations)
            {
                // Null properties are skipped, so any value already in the registry stays.
                if (Top != null)
                {
                    RegHelpers.SaveRegistryString(RegSubPath, GetNameSettings(TypeSettingsName.Top), Top.ToString());
                }

                if (Left != null)
                {
                    RegHelpers.SaveRegistryString(RegSubPath, GetNameSettings(TypeSettingsName.Left), Left.ToString());
                }
            }
            if (IsResized)
            {
                if (Height != null)
                {
                    RegHelpers.SaveRegistryString(RegSubPath, GetNameSettings(TypeSettingsName.Height), Height.ToString());
                }

                if (Width != null)
                {
                    RegHelpers.SaveRegistryString(RegSubPath, GetNameSettings(TypeSettingsName.Width), Width.ToString());
                }
            }

            if (IsStateChanged)
            {
                if (State != null)
                {
                    // State is written through a uint cast, and Load reads it back with
                    // int.TryParse.
                    RegHelpers.SaveRegistryString(RegSubPath, GetNameSettings(TypeSettingsName.WindowState), ((uint)State).ToString());
                }
            }
        }
        

        #endregion Save settings
    }
}
