/*
 * Holds one swappable acquisition strategy and forwards acquire, enroll, cancel and backlight
 * calls to it, doing nothing while none is set.
 */
namespace PortalPluginsManager.Forms.wave
{
	public class AcquisitionContext
	{
		IAcquisitionStrategy _strategy = null;

		public AcquisitionContext()
		{
		}

		public AcquisitionDeviceEnum StrategyType
		{
			// Needs SetAcquisitionStrategy called first, since with no strategy this read throws
			// NullReferenceException.
			get { return _strategy.AcquisitionDeviceType; }
		}

		/// <summary>
		/// Replaces any earlier strategy, and passing null makes every Perform method a no-op
		/// again.
		/// </summary>
		public void SetAcquisitionStrategy(IAcquisitionStrategy strategy)
		{
			_strategy = strategy;
		}

		public void PerformAcquire()
		{
			if (_strategy == null) return;
			_strategy.Acquire();
		}

		public void PerformEnroll()
		{
			if (_strategy == null) return;
			_strategy.Enroll();
		}

		public void PerformCancelAcquisition()
		{
			if (_strategy == null) return;
			_strategy.CancelAcquisition();
		}

		public void PerformSwitchOnBacklight()
		{
			if (_strategy == null) return;
			_strategy.SwitchOnBacklight();
		}

		public void PerformSwitchOffBacklight()
		{
			if (_strategy == null) return;
			_strategy.SwitchOffBacklight();
		}
	}
}
