/*
 * Holds the serializable settings objects for the system's ports: a port collection, per-port
 * attenuation, and the preset and power-on setup selections. The collection indexes a list of
 * ports by the port enum, and each port carries one attenuation object. Attenuation allows or
 * blocks its four attenuator values according to installed measurement-suite options and the port.
 * It checks them through a validator, then sets action flags and calls SettingChanges before
 * raising change events. Preset and power-on setup track which setup source is chosen and copy
 * setup files into fixed locations; power-on setup also writes an XML settings file. Each type
 * persists through ISerializable, and its named keys must match between its deserialization
 * constructor and GetObjectData.
 */
using System;
using System.Text;
using ObneTec;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace VallaLio.Impl
{
    #region SystemPortCollection

    /// <summary>
    /// Wraps a list of ports indexed by the port enum. The list starts out null, so SystemPorts
    /// must be assigned before the indexer or enumerator is used; otherwise they throw
    /// NullReferenceException.
    /// </summary>
    [Serializable]
    internal class SystemPortCollection : ISystemPortCollection, ISerializable 
	{
		/// <summary>
		/// A port's position in this list is its enum value cast to int, so the list needs an entry
		/// at every index that a used port maps to.
		/// </summary>
		List<ISystemPort> systemPorts;
		
		/// <summary>
		/// Leaves systemPorts null; the owner supplies the list through the SystemPorts setter.
		/// </summary>
		internal SystemPortCollection()
		{
		}

        // Required by ISerializable
        private SystemPortCollection(SerializationInfo info, StreamingContext context)
        {
            // Reads the list back under the key "SystemPorts", the same key GetObjectData writes;
            // a failure is logged and rethrown, so deserializing the enclosing graph fails with
            // the original exception.
            try
            {
                systemPorts = (List<ISystemPort>)info.GetValue("SystemPorts", typeof(List<ISystemPort>));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SystemPorts.", ex);
                throw;
            }
        }

        // Required by ISerializable
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // A null list is written as null under the key and comes back as null on
                // deserialization.
                info.AddValue("SystemPorts", systemPorts);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SystemPortCollection.", ex);
                throw ex;
            }
        }

        public List<ISystemPort> SystemPorts
		{
			get  { return systemPorts; }
			// Replaces the whole list, and null is accepted.
			set { systemPorts = value; }
		}

        /// <summary>
        /// Casts the enum to its underlying int and uses that as the list index; a value at or past
        /// the list's Count makes List&lt;T&gt; throw ArgumentOutOfRangeException. The setter
        /// replaces an entry in place and never grows the list.
        /// </summary>
        public ISystemPort this[ObneTec.MTEnum.PortNumberEnum key]
        {
            get
            {
                return this.SystemPorts[(int)key];
            }
            set
            {
                this.SystemPorts[(int)key] = value;
            }
        }

        /// <summary>
        /// Returns the list's own enumerator, so adding or removing ports during a foreach over
        /// this collection throws InvalidOperationException.
        /// </summary>
        public IEnumerator<ISystemPort> GetEnumerator()
        {
            return this.SystemPorts.GetEnumerator();
        }

	}

    #endregion

    #region SystemPort

    /// <summary>
    /// Pairs one port number with its attenuation settings; the port is fixed at construction, and
    /// the attenuation is null until assigned through the Attenuation property or deserialization.
    /// </summary>
    [Serializable]
    internal class SystemPort : ISystemPort, ISerializable 
    {
        private IAttenuation attenuation;
        private MTEnum.PortNumberEnum port;

        public SystemPort(MTEnum.PortNumberEnum port)
        {
            this.port = port;
        }

        // Required by ISerializable
        private SystemPort(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Reads the two keys GetObjectData writes; SerializationInfo looks values up by
                // name, so reading them in a different order from the writes is fine.
                port = (MTEnum.PortNumberEnum)info.GetValue("Port", typeof(MTEnum.PortNumberEnum));
                attenuation = (IAttenuation)info.GetValue("Attenuation", typeof(IAttenuation));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SystemPort.", ex);
                throw ex;
            }
        }

        // Required by ISerializable
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("Attenuation", attenuation);
                info.AddValue("Port", port);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SystemPort.", ex);
                throw ex;
            }
        }

        public IAttenuation Attenuation
        {
            get { return attenuation; }
            set { attenuation = value; }
        }


    }

    #endregion
        
    #region Attenuation

    /// <summary>
    /// Holds four attenuator settings for one port. Whether a setting can be used depends on
    /// options 061 and 062 and on the port. The reference and test getters return 0 when their
    /// setting can't be used, and each setter stores 0 in that case. An actual change sets action
    /// flags on SysCtrl and calls SettingChanges.
    /// </summary>
    [Serializable]
    internal class Attenuation : MTObjectsWithSystemControl, IAttenuation, ISerializable   
	{
        /// <summary>
        /// Each stored value has a change event raised by its setter; the event arguments carry the
        /// value, channel ChA, application Attenuator and this port.
        /// </summary>
        int refAttenuator;
        public event EventHandler RefAttenuatorChangeEvent;

        int testAttenuator;
        public event EventHandler TestAttenuatorChangeEvent;

        int attenuator3;
        public event EventHandler TestAttenuator3Event;

        int attenuator4;
        public event EventHandler TestAttenuator4Event;

        /// <summary>
        /// Port this instance belongs to; when only option 061 is present it decides whether the
        /// reference or the test setting is usable.
        /// </summary>
        MTEnum.PortNumberEnum port;

        /// <summary>
        /// Supplies Validate plus the ValidationSpec whose ActionNeeded flag and Max are read
        /// below. Neither constructor assigns it, so it must be set before the setters,
        /// ResetAttenuation or ResetMaxValidator are used.
        /// </summary>
        private Validation.AttenuatorValidator attenuatorValidator;
        public Validation.AttenuatorValidator AttenuatorValidator
        {
            get { return attenuatorValidator; }
            set { attenuatorValidator = value; }
        }

        /// <summary>
        /// SysCtrl and SysConfig used throughout come from the base class, which receives sysCtrl
        /// here.
        /// </summary>
        public Attenuation(MTEnum.PortNumberEnum port, ISystemControl sysCtrl)
            :base(sysCtrl)
        {
            this.port = port;
        }

        // Required by ISerializable
        private Attenuation(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

            try
            {
                // The base constructor restores base state first; the five keys read here must
                // match the names written in GetObjectData.
                port = (MTEnum.PortNumberEnum)info.GetValue("Port", typeof(MTEnum.PortNumberEnum));
                attenuator4 = info.GetInt32("Attenuator4");
                attenuator3 = info.GetInt32("Attenuator3");
                testAttenuator = info.GetInt32("TestAttenuator");
                refAttenuator = info.GetInt32("RefAttenuator");
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog(ex.Message);
                throw;
            }
        }

        // Required by ISerializable
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Base data is added first so the base deserialization constructor finds its keys;
                // the keys below pair with the reads in the private constructor.
                base.GetObjectData(info, context);
                info.AddValue("RefAttenuator", refAttenuator);
                info.AddValue("TestAttenuator", testAttenuator);
                info.AddValue("Attenuator3", attenuator3);
                info.AddValue("Attenuator4", attenuator4);
                info.AddValue("Port", port);
            }
            catch (Exception)
            {
            }
        }


        #region Helper methods to make sure testAttenuator or refAttenuator are set at right ports.

        private bool Options61_62Available()
        {
            bool bhasOption = false;
            if (SysConfig.OptionsAvailable.ActiveMeasurementSuite_061 ||
                SysConfig.OptionsAvailable.ActiveMeasurementSuite_062)
            {
                bhasOption = true;
            }

            return bhasOption;
        }

        private bool Options62Available()
        {
            bool bhasOption = false;
            if (SysConfig.OptionsAvailable.ActiveMeasurementSuite_062)
            {
                bhasOption = true;
            }

            return bhasOption;
        }

        private bool OnlyOption61Available()
        {
            bool bhasOption = false;
            if (SysConfig.OptionsAvailable.ActiveMeasurementSuite_061 &&
                !SysConfig.OptionsAvailable.ActiveMeasurementSuite_062)
            {
                bhasOption = true;
            }

            return bhasOption;
        }

        private bool IsPort2
        {
            get
            {
                if (port == MTEnum.PortNumberEnum.Port2)
                {
                    return true;
                }


                return false;
            }

        }

        private bool IsPort1
        {
            get
            {
                if (port == MTEnum.PortNumberEnum.Port1)
                {
                    return true;
                }


                return false;
            }

        }

        /// <summary>
        /// Option 062 makes the reference setting usable on every port; with only option 061 it is
        /// usable on Port1 alone. Example: only 061 present and port Port2 gives false, so
        /// RefAttenuator reads 0 and any write stores 0.
        /// </summary>
        private bool RefAttenValid()
        {
            bool bRefAttenValue = false;
            if (Options62Available())
            {
                bRefAttenValue = true;
            }
            else if (OnlyOption61Available() && this.IsPort1)
            {
                bRefAttenValue = true;
            }

            return bRefAttenValue;
        }

        /// <summary>
        /// Test-attenuator counterpart of RefAttenValid: with only option 061, Port2 gets the test
        /// setting, Port1 the reference setting, and any other port neither.
        /// </summary>
        private bool TestAttenValid()
        {
            bool bTestAttenValue = false;
            if (Options62Available())
            {
                bTestAttenValue = true;
            }
            else if (OnlyOption61Available() && this.IsPort2)
            {
                bTestAttenValue = true;
            }

            return bTestAttenValue;
        }

        #endregion


        /// <summary>
        /// The getter hides the stored field when the setting isn't usable, so a value restored by
        /// deserialization under different options reads as 0.
        /// </summary>
        public int RefAttenuator
        {
            get 
            {
                if (RefAttenValid())
                {
                    return refAttenuator;
                }

                return 0;
            }
            set 
            {
                // tmp receives the validated value through the ref argument; when the setting
                // isn't usable, the validator is skipped and 0 is stored instead of the requested
                // value.
                int tmp = 0;
                try
                {
                    if (RefAttenValid())
                    {
                        attenuatorValidator.Validate(value, ref tmp);
                    }
                    else
                    {
                        tmp = 0;
                    }
                }
                catch (VNAException.VNAArgumentException ex)
                {
                    // Validator Exception is specific enough, send it up.
                    throw ex;
                }
                finally
                {
                    // Action flags and SettingChanges fire only when the stored value actually
                    // changes, so writing the same value twice triggers one update; the change
                    // event below fires on every write, changed or not.
                    if (tmp != refAttenuator)
                    {
                        refAttenuator = tmp;
                        SysCtrl.ActionClass.ActionFlag.SetOn(attenuatorValidator.ValidationSpec.ActionNeeded);
                        SysCtrl.ActionClass.SettingChanges();
                    }

                    if (RefAttenuatorChangeEvent != null)
                    {
                        RefAttenuatorChangeEvent(this, new PortRelatedParamEventArgs<int>(refAttenuator,MTEnum.ChannelEnum.ChA,MTEnum.ApplicationEnum.Attenuator,port));
                    }
                }
 
            }
        }

        /// <summary>
        /// Zeroes the test, third and fourth fields directly, bypassing validation and their change
        /// events. The reference goes through its setter, and only when nonzero, so its event
        /// fires. The action flag and SettingChanges run afterwards regardless, so a reset always
        /// requests an update even when every value was already 0.
        /// </summary>
        internal void ResetAttenuation()
        {
            testAttenuator = 0;
            attenuator3 = 0;
            attenuator4 = 0;
            if (refAttenuator != 0)
            {
                RefAttenuator = 0;
            }
            SysCtrl.ActionClass.ActionFlag.SetOn(attenuatorValidator.ValidationSpec.ActionNeeded);
            SysCtrl.ActionClass.SettingChanges();
        }

        /// <summary>
        /// Copies the configured maximum into the validator, then lowers each setting above it
        /// through its setter, so the new maximum is validated and events fire. Example: max 30 and
        /// TestAttenuator 40 calls the setter with 30. Unusable reference and test settings read 0
        /// and so aren't clamped while the maximum is non-negative. Any exception is logged and not
        /// rethrown, which skips the clamps after it.
        /// </summary>
        internal void ResetMaxValidator()
        {
            try
            {
                int maxAttenuation = this.SysConfig.MaxAttenuation;
                attenuatorValidator.ValidationSpec.Max = maxAttenuation;
                if (TestAttenuator > maxAttenuation)
                {
                    TestAttenuator = maxAttenuation;
                }
                if (RefAttenuator > maxAttenuation)
                {
                    RefAttenuator = maxAttenuation;
                }
                if (Attenuator3 > maxAttenuation)
                {
                    Attenuator3 = maxAttenuation;
                }
                if (Attenuator4 > maxAttenuation)
                {
                    Attenuator4 = maxAttenuation;
                }

            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ResetMaxValidator.", ex);

            }
        }

        /// <summary>
        /// Same gating as RefAttenuator, using TestAttenValid for this port.
        /// </summary>
        public int TestAttenuator
        {
            get 
            {
                if (TestAttenValid())
                {
                    return testAttenuator;
                }

                return 0;
            
            }
            set 
            {
                int tmp = 0;
                try
                {
                    if (this.TestAttenValid())
                    {
                        attenuatorValidator.Validate(value, ref tmp);
                    }
                    else
                    {
                        tmp = 0;
                    }
                }
                catch (VNAException.VNAArgumentException ex)
                {
                    // Validator Exception is specific enough, send it up.
                    throw ex;
                }
                finally
                {
                    if (tmp != testAttenuator)
                    {
                        testAttenuator = tmp;
                        // A change to the test setting also requests UpdateRcvrFreqList together
                        // with the validator's action, which the other three settings don't.
                        SysCtrl.ActionClass.ActionFlag.SetOn(attenuatorValidator.ValidationSpec.ActionNeeded
                                                                                        | ActionClass.ActionBitField.Flag.UpdateRcvrFreqList);
                        SysCtrl.ActionClass.SettingChanges();
                    }

                    if (TestAttenuatorChangeEvent != null)
                    {
                        TestAttenuatorChangeEvent(this, new PortRelatedParamEventArgs<int>(testAttenuator, MTEnum.ChannelEnum.ChA, MTEnum.ApplicationEnum.Attenuator,port));
                    }
                }
 
            }
        }

        /// <summary>
        /// Attenuator3 and Attenuator4 are usable only with option 062, on any port; their getters
        /// return the field as stored without checking options.
        /// </summary>
        public int Attenuator3
        {
            get { return attenuator3; }
            set
            {
                int tmp = 0;
                
                try
                {
                    if (Options62Available())
                    {
                        attenuatorValidator.Validate(value, ref tmp);
                    }
                    else
                    {
                        tmp = 0;
                    }
                }
                catch (VNAException.VNAArgumentException ex)
                {
                    // Validator Exception is specific enough, send it up.
                    throw ex;
                }
                finally
                {
                    // Same rule as the reference setting: flags and SettingChanges only on a real
                    // change, and the event on every write.
                    if (tmp != attenuator3)
                    {
                        attenuator3 = tmp;
                        SysCtrl.ActionClass.ActionFlag.SetOn(attenuatorValidator.ValidationSpec.ActionNeeded);
                        SysCtrl.ActionClass.SettingChanges();
                    }

                    if (TestAttenuator3Event != null)
                    {
                        TestAttenuator3Event(this, new PortRelatedParamEventArgs<int>(attenuator3, MTEnum.ChannelEnum.ChA, MTEnum.ApplicationEnum.Attenuator,port));
                    }
                }


            }
        }
     
        /// <summary>
        /// Option gating and update rule are identical to Attenuator3.
        /// </summary>
        public int Attenuator4
        {
            get { return attenuator4; }
            set
            {
                int tmp = 0;
                try
                {
                    if (Options62Available())
                    {
                        attenuatorValidator.Validate(value, ref tmp);
                    }
                    else
                    {
                        tmp = 0;
                    }
                }
                catch (VNAException.VNAArgumentException ex)
                {
                    // Validator Exception is specific enough, send it up.
                    throw ex;
                }
                finally
                {
                    if (tmp != attenuator4)
                    {
                        attenuator4 = tmp;
                        SysCtrl.ActionClass.ActionFlag.SetOn(attenuatorValidator.ValidationSpec.ActionNeeded);
                        SysCtrl.ActionClass.SettingChanges();
                    }

                    if (TestAttenuator4Event != null)
                    {
                        TestAttenuator4Event(this, new PortRelatedParamEventArgs<int>(attenuator4, MTEnum.ChannelEnum.ChA, MTEnum.ApplicationEnum.Attenuator,port));
                    }

                }

            }
        }

    }

    #endregion

    #region PresetSetup

    /// <summary>
    /// Tracks which setup the preset uses and keeps the active preset file at PresetSetupFilePath
    /// as a copy of the matching source file. Choosing the user-saved setup is allowed only after
    /// SetUserSavedSetupPath has registered a user file.
    /// </summary>
    [Serializable]
    internal class PresetSetup : IPresetSetup, ISerializable, IDeserializationCallback
    {
        private MTEnum.PresetSetupEnum type;
        private string userSavedSetupPath = "";
        private bool hasSaveSetupPath = false;

        public event EventHandler<OneParamEventArg<MTEnum.PresetSetupEnum>> PresetSetupTypeChangedEvent;

        public event EventHandler<OneParamEventArg<string>> UserSavedSetupPathChangedEvent;

        public MTEnum.PresetSetupEnum Type
        {
            get { return type; }
            // Refuses UserSavedSetup while no saved path is registered, throwing
            // FailedPrecondition before any file is copied. The changed event in finally fires on
            // failure too, carrying whichever type is then in force.
            set
            {

                try
                {

                    if (value == MTEnum.PresetSetupEnum.UserSavedSetup && !hasSaveSetupPath)
                    {
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.FailedPrecondition,
                            "Must have saved File selected before selecting this.",
                            "Not Allowed.");
                    }

                    SetPresetSetupType(value);
                }
                catch (VNAException.VNASystemException ex)
                {
                    throw ex;
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(
                        "Exception caught when trying to set type.", ex);
                    throw ex;
                }
                finally
                {
                    if (PresetSetupTypeChangedEvent != null)
                    {
                        PresetSetupTypeChangedEvent(this, new OneParamEventArg<MTEnum.PresetSetupEnum>(type));
                    }
                }
            }
        }

        /// <summary>
        /// Default and last-used both select the default setup file; user-saved selects the user
        /// preset file; any other value keeps the default path. If the selected file is missing,
        /// the default file is copied instead, yet type still becomes value. Example:
        /// UserSavedSetup with the user file deleted copies the default file and sets type to
        /// UserSavedSetup. type is assigned only after the copy, so a copy that throws leaves it
        /// unchanged.
        /// </summary>
        private void SetPresetSetupType(MTEnum.PresetSetupEnum value)
        {
            string selectedFilePath = IntMTConstants.DefaultSetupFilePath;
            switch (value)
            {
                case MTEnum.PresetSetupEnum.DefaultSetup:
                case MTEnum.PresetSetupEnum.LastUsedSetup:
                    {
                        selectedFilePath = IntMTConstants.DefaultSetupFilePath;
                    }
                    break;
                case MTEnum.PresetSetupEnum.UserSavedSetup:
                    {
                        selectedFilePath = IntMTConstants.UserPresetSetupFilePath;
                    }
                    break;
                default: break;
            }

            if (System.IO.File.Exists(selectedFilePath))
            {
                SerializerDeserializerFilesHandler.CopyFile(selectedFilePath, IntMTConstants.PresetSetupFilePath);
            }
            else
            {
                SerializerDeserializerFilesHandler.CopyFile(IntMTConstants.DefaultSetupFilePath, IntMTConstants.PresetSetupFilePath);
            }

            type = value;
        }


        public string UserSavedSetupPath
        {
            get { return userSavedSetupPath; }
            // The internal setter raises the path event; the constructors, InitializeFromClone and
            // SetToDefault write the field directly and raise nothing.
            internal set
            {
                userSavedSetupPath = value;
                if (UserSavedSetupPathChangedEvent != null)
                {
                    UserSavedSetupPathChangedEvent(this, new OneParamEventArg<string>(userSavedSetupPath));
                }
            }
        }

        /// <summary>
        /// Copies the chosen file into the fixed user preset location first. It refreshes the
        /// active preset file only while the user-saved setup is current. Only then does it record
        /// the path and set HasSavedSetupPath, so a copy that throws leaves the path and flag
        /// unchanged.
        /// </summary>
        public void SetUserSavedSetupPath(string path)
        {
            string userSetupFilePath = IntMTConstants.UserPresetSetupFilePath;
            SerializerDeserializerFilesHandler.CopyFile(path, userSetupFilePath);

            if (type == MTEnum.PresetSetupEnum.UserSavedSetup)
            {
                string setupFilePath = IntMTConstants.PresetSetupFilePath;
                SerializerDeserializerFilesHandler.CopyFile(userSetupFilePath, setupFilePath);
            }

            UserSavedSetupPath = path;
            HasSavedSetupPath = true;
        }

        /// <summary>
        /// Only this flag unlocks choosing UserSavedSetup through the Type setter.
        /// </summary>
        public bool HasSavedSetupPath
        {
            get { return hasSaveSetupPath; }
            internal set { hasSaveSetupPath = value; }
        }

        MTEnum.NIVNAModel m_NIVNAModel;
        /// <summary>
        /// Only ModelD and ModelD4 set type explicitly; for other models type keeps the enum's
        /// default zero value and no preset file is copied.
        /// </summary>
        public PresetSetup (MTEnum.NIVNAModel enumNIVNAModel)
		{
            m_NIVNAModel = enumNIVNAModel;

            if (m_NIVNAModel == MTEnum.NIVNAModel.ModelD || m_NIVNAModel == MTEnum.NIVNAModel.ModelD4)
            {
                type = MTEnum.PresetSetupEnum.DefaultSetup;
            }
		}

        // Required by IDeserializationCallback
        public void OnDeserialization(Object sender)
        { }

        // Required by ISerializable
        protected PresetSetup(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Reads the three keys GetObjectData writes; no file is copied here, so the preset
                // file on disk is not synchronized with the restored type.
                type = (MTEnum.PresetSetupEnum)info.GetValue("Type", typeof(MTEnum.PresetSetupEnum));
                hasSaveSetupPath = info.GetBoolean("HasSaveSetupPath");
                userSavedSetupPath = info.GetString("Path");
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of PresetSetup.", ex);
                throw;
            }
        }
      

        // Required by ISerializable
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("Type", type);
                info.AddValue("HasSaveSetupPath", hasSaveSetupPath);
                info.AddValue("Path", userSavedSetupPath);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of PresetSetup", ex);
                throw;
            }
        }

        /// <summary>
        /// Copies path and flag before calling SetPresetSetupType, so the preset file is re-copied
        /// for the clone's type. This route skips the FailedPrecondition check and raises no
        /// events.
        /// </summary>
        internal void InitializeFromClone(IPresetSetup clone)
        {
            try
            {
                userSavedSetupPath = clone.UserSavedSetupPath;
                hasSaveSetupPath = clone.HasSavedSetupPath;
                SetPresetSetupType(clone.Type);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in initializeFromClone of PresetSetup.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Resets to LastUsedSetup with no user file; nothing is copied and no event is raised, so
        /// the preset file on disk keeps whatever was copied last.
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                this.type = MTEnum.PresetSetupEnum.LastUsedSetup;
                userSavedSetupPath = "";
                hasSaveSetupPath = false;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefault of PresetSetup.", ex);
                throw ex;
            }

        }
    }

    #endregion

    #region PowerOnSetup

    /// <summary>
    /// Applies the same selection rules as PresetSetup to the setup used at power-on. Changing the
    /// type rewrites an XML power-up settings file rather than copying a setup file.
    /// </summary>
    [Serializable]
    internal class PowerOnSetup : IPowerOnSetup, ISerializable, IDeserializationCallback 
	{
		private MTEnum.PowerOnSetupEnum type = MTEnum.PowerOnSetupEnum.LastUsedSetup;
        private string userSavedSetupPath = "";
        private bool hasSaveSetupPath = false;

        public event EventHandler<OneParamEventArg<MTEnum.PowerOnSetupEnum>> PowerOnSetupTypeChangedEvent; 

        public event EventHandler<OneParamEventArg<string>> UserSavedSetupPathChangedEvent;

		/// <summary>
		/// The field initializer and this constructor both start at LastUsedSetup, the same value
		/// SetToDefault restores.
		/// </summary>
		public PowerOnSetup()
		{
            this.type = MTEnum.PowerOnSetupEnum.LastUsedSetup;
		}

        // Required by IDeserializationCallback
        public void OnDeserialization(Object sender)
        { }

        // Required by ISerializable
        protected PowerOnSetup(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Reads the three keys GetObjectData writes; the power-up settings file is not
                // rewritten on deserialization.
                type = (MTEnum.PowerOnSetupEnum)info.GetValue("Type", typeof(MTEnum.PowerOnSetupEnum));
                hasSaveSetupPath = info.GetBoolean("HasSaveSetupPath");
                userSavedSetupPath = info.GetString("Path");
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of PowerOnSetup.", ex);
                throw;
            }
        }

        // Required by ISerializable
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("Type", type);
                info.AddValue("HasSaveSetupPath", hasSaveSetupPath);
                info.AddValue("Path", userSavedSetupPath);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of PowerOnSetup", ex);
                throw;
            }
        }

        /// <summary>
        /// Copies all three values straight into the fields: no file is written and no event fires,
        /// unlike the Type setter.
        /// </summary>
        internal void InitializeFromClone(IPowerOnSetup clone)
        {
            try
            {
                type = clone.Type;
                userSavedSetupPath = clone.UserSavedSetupPath;
                hasSaveSetupPath = clone.HasSavedSetupPath;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog(
                    "Exception caught in initializeFromClone of PowerOnSetup.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Restores LastUsedSetup with no user file, without rewriting the power-up settings file
        /// or raising events.
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                this.type = MTEnum.PowerOnSetupEnum.LastUsedSetup;
                userSavedSetupPath = "";
                hasSaveSetupPath = false;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog(
                    "Exception caught in SetToDefault of PowerOnSetup.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Writes a PowerUpSettings element holding the type as its integer enum value to a fixed
        /// path. A VNASystemException propagates; any other failure is logged and reported as
        /// false. The writer is closed in finally whenever it was created.
        /// </summary>
        internal bool GeneratePowerUpSettingFile()
        {
            bool bransuccess = true;
            System.Xml.XmlTextWriter writer = null;
            try
            {
                writer = XMLHelper.CreateXMLFile(IntMTConstants.PowerUpSettingFilePath);
                writer.WriteStartElement("PowerUpSettings");
                              
                // Write the power on setup to power up setting file.
                XMLHelper.WriteXMLElementInt("Type", (int)type, writer);
                
                // WriteEndDocument also closes the still-open PowerUpSettings element before the
                // flush.
                writer.WriteEndDocument();
                writer.Flush();

            }
            catch (VNAException.VNASystemException ex)
            {
                bransuccess = false;
                throw ex;
            }
            catch (System.Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GeneratePowerUpSettingFile.", ex);
                bransuccess = false;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }

            }

            return bransuccess;
        }

        public MTEnum.PowerOnSetupEnum Type
        {
            get { return type; }
            // Refuses UserSavedSetup without a registered path. Otherwise it stores the type first
            // and then rewrites the power-up settings file from it. The changed event in finally
            // fires on success and failure alike.
            set 
            { 
                try
                {

                    if (value == MTEnum.PowerOnSetupEnum.UserSavedSetup && !hasSaveSetupPath)
                    {
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.FailedPrecondition,
                            "Must have saved File selected before selecting this.",
                            "Not Allowed.");
                    }

                    type = value;
                    GeneratePowerUpSettingFile();
                }
                catch (VNAException.VNASystemException ex)
                {
                    throw ex;
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(
                        "Exception caught when trying to set type in PowerOnSetup.", ex);
                    throw ex;
                }
                finally
                {
                    if (PowerOnSetupTypeChangedEvent != null)
                    {
                        PowerOnSetupTypeChangedEvent(this, new OneParamEventArg<MTEnum.PowerOnSetupEnum>(type));
                    }
                }

            }
        }

        public string UserSavedSetupPath
        {
            get { return userSavedSetupPath; }
            // Unlike PresetSetup, this setter is public; each write raises the path event.
            set
            {
                userSavedSetupPath = value;
                if (UserSavedSetupPathChangedEvent != null)
                {
                    UserSavedSetupPathChangedEvent(this, new OneParamEventArg<string>(userSavedSetupPath));
                }
            }

        }

        /// <summary>
        /// Same order as PresetSetup.SetUserSavedSetupPath, but using the power-on file locations:
        /// copy to the user file, refresh the active file only while user-saved is current, then
        /// record path and flag.
        /// </summary>
        public void SetUserSavedSetupPath(string path)
        {
            string userSetupFilePath = IntMTConstants.UserPowerOnSetupFilePath;
            SerializerDeserializerFilesHandler.CopyFile(path, userSetupFilePath);

            if (type == MTEnum.PowerOnSetupEnum.UserSavedSetup)
            {
                string setupFilePath = IntMTConstants.PowerOnSetupFilePath;
                SerializerDeserializerFilesHandler.CopyFile(userSetupFilePath, setupFilePath);
            }

            UserSavedSetupPath = path;
            HasSavedSetupPath = true;
        }

        public bool HasSavedSetupPath
        {
            get { return hasSaveSetupPath; }
            internal set { hasSaveSetupPath = value; }
        }
	}

    #endregion


}
