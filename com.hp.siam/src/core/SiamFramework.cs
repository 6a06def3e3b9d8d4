/*
 * Defines the WMI-exposed base classes and the framework's exception types. SW_BaseObject supplies
 * the ID and schema probes. The managed service base and the event base both redeclare ID as an
 * abstract read-only property that subclasses must implement, and the event base also makes ID the
 * management key. The exceptions form a single hierarchy under SiamFrameworkException, so catching
 * that type also catches the not-ready and task-failed exceptions.
 */
using System;
using System.Management.Instrumentation;

namespace com.hp.siam.core
{
    #region Managed Entities

    [ManagementEntity(External = true)]
    public abstract class SW_ManagedServiceBase : SW_BaseObject
    {

        /// <summary>
        /// Every concrete service has to supply its own ID getter.
        /// </summary>
        [ManagementProbe]
        public abstract override string ID { get; }

        [ManagementProbe]
        public abstract string Description { get; }

        [ManagementProbe]
        public abstract string Publisher { get; }
    }

    #endregion

    #region Exceptions

    [Serializable]
    public class SiamFrameworkException : Exception
    {

        public SiamFrameworkException()
        { }
        public SiamFrameworkException(string message)
            : base(message)
        { }
        public SiamFrameworkException(string message, Exception inner)
            : base(message, inner)
        { }

    }

    [Serializable]
    public class SiamFrameworkNotReadyException : SiamFrameworkException
    {

        public SiamFrameworkNotReadyException()
        { }
        public SiamFrameworkNotReadyException(string message)
            : base(message)
        { }
        public SiamFrameworkNotReadyException(string message, Exception inner)
            : base(message, inner)
        { }
    }

    [Serializable]
    public class SiamTaskFailedException : SiamFrameworkException
    {
        /// <summary>
        /// The constructors that receive no native error code store uint.MaxValue here.
        /// </summary>
        public uint NativeError { get; private set; }

        public override void GetObjectData(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public SiamTaskFailedException()
        {
            this.NativeError = uint.MaxValue;
        }

        public SiamTaskFailedException(string message)
            : base(message)
        {
            this.NativeError = uint.MaxValue;
        }

        public SiamTaskFailedException(string message, Exception inner)
            : base(message, inner)
        {
            this.NativeError = uint.MaxValue;
        }

        public SiamTaskFailedException(uint nativeError)
        {
            this.NativeError = nativeError;
        }

        public SiamTaskFailedException(uint nativeError, string message)
            : base(message)
        {
            this.NativeError = nativeError;
        }

        public SiamTaskFailedException(uint nativeError, string message, Exception inner)
            : base(message, inner)
        {
            this.NativeError = nativeError;
        }
    }

    #endregion

    #region Base Entities

    // Support external classes
    [ManagementEntity(External = true)]
    public abstract class SW_BaseObject
    {
        [ManagementProbe(Name = "ID")]
        public virtual string ID { get; protected set; }

        /// <summary>
        /// The C# name Class is published to WMI under the probe name MinorSchemaVersion, so
        /// management queries have to use that name.
        /// </summary>
        [ManagementProbe(Name = "MinorSchemaVersion")]
        public string Class { get; protected set; }
    }

    // Support external classes
    // This is needed because the FD direccionary file
    // uses the name SW_ManagedServiceEventBase in place
    // of SW_BaseEvent for generic events
    [InstrumentationClass(InstrumentationType.Event)]
    [ManagementEntity(Name = "SW_ManagedServiceEventBase", External = true)]
    public abstract class SW_ManagedServiceEventBase : SW_BaseObject
    {
        /// <summary>
        /// As the management key, ID is what distinguishes one published event instance from
        /// another.
        /// </summary>
        [ManagementKey]
        public abstract override string ID { get; }

        [ManagementProbe]
        public abstract string EventName { get; }

        [ManagementProbe]
        public abstract string EventData { get; }

        [ManagementProbe]
        public abstract string EventDescription { get; }
    }

    #endregion

}
