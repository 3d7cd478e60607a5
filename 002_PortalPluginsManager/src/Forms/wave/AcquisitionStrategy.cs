using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace PortalPluginsManager.Forms.wave
{
    /// <summary>
    /// Outcome of an acquisition or enrolment. Each value carries a Description attribute with the
    /// text shown to the user, so changing the attribute changes the message.
    /// </summary>
    public enum OperationStatusType
    {
        /// <summary>
        /// Unknown error
        /// </summary>
        [Description("Unknown error")]
        UnknownError,

        /// <summary>
        /// Acquisition completed successfully
        /// </summary>
        [Description("Acquisition completed successfully")]
        OK,

        /// <summary>
        /// Fail to enrol due to consolidation error
        /// </summary>
        [Description("Fail to enrol due to consolidation error")]
        Fail,

        /// <summary>
        /// Acquisition canceled
        /// </summary>
        [Description("Acquisition canceled")]
        CancelError,

        /// <summary>
        /// Acquisition timeout
        /// </summary>
        [Description("Acquisition timeout")]
        TimeoutError,

        /// <summary>
        /// Device unplugged from power
        /// </summary>
        [Description("Device unplugged from power")]
        PowerSupplyError,

        /// <summary>
        /// Device fatal error
        /// </summary>
        [Description("Device fatal error: unplug/replug the device or restart the application")]
        DeviceFatalError,

        /// <summary>
        /// The device is damaged
        /// </summary>
        [Description("Device is damaged")]
        DeviceDamagedError,

        /// <summary>
        /// The device is scratched
        /// </summary>
        [Description("Device is too scratched")]
        DeviceScratchedError,

        /// <summary>
        /// The device is dirty
        /// </summary>
        [Description("Device is too dirty")]
        DeviceDirtyError,

        /// <summary>
        /// The device temperature is high
        /// </summary>
        [Description("Device temperature is high")]
        DeviceTemperatureHighError,

        /// <summary>
        /// The device temperature is too high
        /// </summary>
        [Description("Device temperature is too high")]
        DeviceTemperatureTooHighError,

        /// <summary>
        /// The device is disconnected from PC
        /// </summary>
        [Description("Device is not found : check if your device is plugged on an USB 3.0 port")]
        DeviceDisconnectedError,

        /// <summary>
        /// The connection to the device failed
        /// </summary>
        [Description("Connection to device failed or lost")]
        DeviceConnectionError,

        /// <summary>
        /// The computer resources are insufficient
        /// </summary>
        [Description("Insufficient CPU resources to process operation")]
        CPUResourcesError,

        /// <summary>
        /// Fake finger is detected
        /// </summary>
        [Description("Fake finger is detected")]
        FFDError,

        /// <summary>
        /// Less fingers than expected
        /// </summary>
        [Description("Less fingers than expected")]
        UnexpectedLessFinger,

        /// <summary>
        /// More fingers than expected
        /// </summary>
        [Description("More fingers than expected")]
        UnexpectedMoreFinger,

        /// <summary>
        /// Hand is inverted
        /// </summary>
        [Description("Hand is inverted")]
        HandIsInverted,

        /// <summary>
        /// Internal error
        /// </summary>
        [Description("Internal error")]
        InternalError,

        /// <summary>
        /// Has an empty description, so nothing is shown when this status is reported.
        /// </summary>
        [Description("")]
        Close
    }

    /// <summary>
    /// Common contract for fingerprint acquisition devices, so a form can drive single-finger and
    /// multi-finger scanners the same way.
    /// </summary>
    public interface IAcquisitionStrategy
    {
        /// <summary>
        /// Captures one acquisition using the parameters set through SetacquisitionParameters; set
        /// the parameters first.
        /// </summary>
        void Acquire();
        /// <summary>
        /// Enrols rather than only capturing; failures are reported through OperationStatusType
        /// values such as Fail.
        /// </summary>
        void Enroll();
        /// <summary>
        /// Stops an acquisition or enrolment that is in progress.
        /// </summary>
        void CancelAcquisition();

        /// <summary>
        /// Backlight control is part of the contract, so every implementation must provide both
        /// calls.
        /// </summary>
        void SwitchOnBacklight();
        void SwitchOffBacklight();

        /// <summary>
        /// Parameters whose AcquisitionDeviceType differs from this strategy's own
        /// AcquisitionDeviceType describe another kind of device.
        /// </summary>
        void SetacquisitionParameters(IAcquisitionParameters parameters);
        /// <summary>
        /// Looks up a single piece of device information by the key given in value.
        /// </summary>
        string GetDeviceInformation(string value);

        /// <summary>
        /// Names of the devices found; DeviceToUse is expected to be one of them.
        /// </summary>
        IList<string> DevicesList { get; }
        string DeviceToUse { get; set; }

        /// <summary>
        /// Tells which parameter type and which form fit this strategy.
        /// </summary>
        AcquisitionDeviceEnum AcquisitionDeviceType { get; }

    }

    /// <summary>
    /// Settings handed to an acquisition strategy before it captures.
    /// </summary>
    public interface IAcquisitionParameters
    {
        /// <summary>
        /// Acquisition time limit; running past it is reported as TimeoutError.
        /// </summary>
        int Timeout { get; set; }

        bool SaveImages { get; set; }

        bool SaveTemplates { get; set; }

        /// <summary>
        /// Read-only, so parameters stay tied to the device kind they were built for.
        /// </summary>
        AcquisitionDeviceEnum AcquisitionDeviceType { get; }
    }

    /// <summary>
    /// Splits strategies and parameters by scanner kind: one finger at a time, or several.
    /// </summary>
    public enum AcquisitionDeviceEnum { SingleFingerDevice, MultiFingerDevice }
}
