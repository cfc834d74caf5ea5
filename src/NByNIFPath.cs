/*
 * Holds the IF path settings, namely a path name, a flag and a direction, and tells the parent
 * NByN through a single argumentless call whenever any of them changes. All three values are
 * serialized, but the parent is not. Deserialization errors are logged and swallowed, so fields
 * not yet read keep their initializers. Clone and reset errors are logged and rethrown.
 */
using System;

using ObneTec;


namespace VallaLio.Impl
{
    [Serializable]
    internal class NByNIFPath :
        INByNIFPath,
        System.Runtime.Serialization.ISerializable
    {
        internal NByN Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        #region Interface Constructor and Serializer
        public NByNIFPath(NByN parent)
        {
            this.parent = parent;
        }

        protected NByNIFPath(
            System.Runtime.Serialization.SerializationInfo info,
   System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                // The path is stored under the key PathName, and the serialization constructor
                // reads it back from that key.
                this.iFS2PPath = info.GetString("PathName");
								this.isIFPathDeembed= info.GetBoolean("IsIFPathDeembed");
                this.direction = (MTEnum.ApplicationDirection)info.GetValue("Direction", typeof(MTEnum.ApplicationDirection));
            }

            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of NByNIFPath.cs", e);
            }
        }

        public void GetObjectData(
           System.Runtime.Serialization.SerializationInfo info,
           System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                info.AddValue("PathName", this.iFS2PPath);
								info.AddValue("IsIFPathDeembed", this.isIFPathDeembed);
                info.AddValue("Direction", this.direction);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of NByNIFPath.cs", e);
            }
        }

        /// <summary>
        /// Copies all three settings into their fields and then notifies the parent once.
        /// </summary>
        internal void InitializeFromClone(INByNIFPath clone)
        {
            try
            {
                this.iFS2PPath = clone.IFPathDeembedPathName;
								this.isIFPathDeembed= clone.IsIFPathDeembed;
                this.direction = clone.IFPathDirection;
                this.InformParentOfUpdate();
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of NByNIFPath.cs.", e);
                throw e;
            }
        }
        /// <summary>
        /// Each assignment goes through a property, so the parent is notified three times, in the
        /// order direction, path name, flag.
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                this.IFPathDirection = MTEnum.ApplicationDirection.Forward;
                this.IFPathDeembedPathName = " ";
								this.IsIFPathDeembed = false;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefault of NByNIFPath.cs.", e);
                throw e;
            }
        }
        #endregion

        /// <summary>
        /// These are the values kept by any field that the serialization constructor fails to read.
        /// </summary>
        MTEnum.ApplicationDirection direction = MTEnum.ApplicationDirection.Forward;
        string iFS2PPath = "";
        bool isIFPathDeembed;

        NByN parent;
        public string IFPathDeembedPathName
        {
            get { return this.iFS2PPath; }
            set
            {
                this.iFS2PPath = value;
                this.InformParentOfUpdate();
            }
        }

				public bool IsIFPathDeembed
				{
					get 
				{ 
						return this.isIFPathDeembed;
				}
					set
					{
						this.isIFPathDeembed = value;
              this.InformParentOfUpdate();
					}
				}

        public MTEnum.ApplicationDirection IFPathDirection
        {
            get { return this.direction; }
            set
            {
                this.direction = value;
                this.InformParentOfUpdate();
            }
        }

        /// <summary>
        /// Unlike the device classes, this passes no name; the parent is told only that the IF path
        /// items changed, and only when a parent is attached.
        /// </summary>
        internal void InformParentOfUpdate()
        {
            if (this.Parent != null)
            {
                this.Parent.InformClientToUpdateIFPathItems();
            }
        }
    }
}
