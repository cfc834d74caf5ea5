/*
 * Base for objects that hold a reference to the system control and reach the system configuration
 * through it. The reference comes from a constructor, the internal setter or SetSysCtrl. It is
 * written to and read back from serialization data under the key "SysControl". Derived
 * serializable types go through the protected constructor and GetObjectData here.
 */
using System;
using System.Runtime.Serialization;
using ObneTec;

namespace VallaLio.Impl
{
    [Serializable]
    internal abstract class MTObjectsWithSystemControl : ISerializable
    {
        #region Private Data
        private SystemControl sysControl;
        #endregion Private Data

        #region Constructors

        internal MTObjectsWithSystemControl(SystemControl sysControl)
        {
            SysCtrl = sysControl;
        }

        internal MTObjectsWithSystemControl(ISystemControl sysControl)
        {
            // The cast needs the concrete SystemControl: any other ISystemControl implementation
            // throws InvalidCastException, while null passes through as null.
            SysCtrl = (SystemControl)sysControl;
        }

        internal MTObjectsWithSystemControl()
        {
        }

        #endregion Constructors

        #region Public Properties


        public SystemControl SysCtrl
        {
            get
            {
                return sysControl;
            }
            internal set
            {
                sysControl = value;
            }
        }

        public ISystemConfiguration SysConfig
        {
            get
            {
                // Null when no control is attached, which is the state the parameterless
                // constructor leaves.
                if (sysControl != null)
                {
                    return (ISystemConfiguration)sysControl.Configuration;
                }
                return null;
            }
        } // SysConfig
        #endregion Public Properties

        #region Public. Methods

        internal void SetSysCtrl(SystemControl sysCtrl)
        {
            sysControl = sysCtrl;
        }

        #endregion Public. Methods

        #region ISerializable Implementation
        protected MTObjectsWithSystemControl(SerializationInfo info, StreamingContext context)
        {
            try

            {
                // A failed lookup or cast is swallowed, leaving the reference null instead of
                // failing deserialization.
                sysControl = (SystemControl)info.GetValue("SysControl", typeof(SystemControl));
            }
            catch (Exception)
            {
            }
        }



        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("SysControl", sysControl);
            }
            catch (Exception)
            {
            }
        }
        #endregion ISerializable Implementation
    }
}
