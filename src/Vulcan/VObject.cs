namespace Vulcan
{
    /// <summary>
    /// Base object with a free cargo slot and a Destroy hook. The finalizer calls Destroy, so
    /// overrides also run on the finalizer thread once the object is unreachable.
    /// </summary>
    public class VObject
    {
        /// <summary>
        /// Holds any object a caller attaches; this class never reads it.
        /// </summary>
        public object oCargo;

        public VObject()
        {
            return;
        }

        /// <summary>
        /// Runs Destroy when the garbage collector finalizes the object, so the cleanup in Destroy
        /// happens even if no caller invokes it.
        /// </summary>
        ~VObject()
        {
            Destroy();
        }

        /// <summary>
        /// Takes any number of arguments, which this base version ignores, and returns the object
        /// wrapped in a __Usual; it is virtual so subclasses can add cleanup.
        /// </summary>
        [Vulcan.Internal.ClipperCallingConvention(new string[] { })]
        public virtual __Usual Destroy(params __Usual[] args)
        {
            return new __Usual(this);
        }
    }
}
