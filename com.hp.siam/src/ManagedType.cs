namespace com.hp.siam
{
    /// <summary>
    /// Describes the managed status of a object.
    /// </summary>
    public enum ManagedType
    {
        /// <summary>
        /// Implicitly 0, so an unassigned value reads as Unmanaged.
        /// </summary>
        Unmanaged,
        /// <summary>
        /// Implicitly 1; reordering members changes both numbers.
        /// </summary>
        Managed
    }
}
