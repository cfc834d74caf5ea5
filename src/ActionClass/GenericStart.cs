/*
 * Carries a status and a sub-status of caller-chosen types as one mutable object. A derived form
 * adds a third value.
 */
namespace VallaLio.Impl.ActionClass
{
    public class GenericStart<T, S>
    {
        private T mStatus;
        private S mSubStatus;

        #region Constructors

        public GenericStart(T arg1, S arg2)
        {
            mStatus = arg1;
            mSubStatus = arg2;
        }

        #endregion

        #region Properties

        public S SubStatus
        {
            get { return mSubStatus; }
            set { mSubStatus = value; }
        }

        public T Status
        {
            get { return mStatus; }
            set { mStatus = value; }
        }

        #endregion
    }

    public class GenericStartThreeParam<T, S, U> : GenericStart<T, S>
    {
        private U mValue;

        #region Constructors

        /// <summary>
        /// The first two arguments go to the base constructor, so Status and SubStatus are set
        /// exactly as in the two-argument form.
        /// </summary>
        public GenericStartThreeParam(T arg1, S arg2, U arg3) : base(arg1, arg2)
        {
            mValue = arg3;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Readable and writable after construction, like the inherited pair.
        /// </summary>
        public U MValue
        {
            get { return mValue; }
            set { mValue = value; }
        }

        #endregion

    }
}
