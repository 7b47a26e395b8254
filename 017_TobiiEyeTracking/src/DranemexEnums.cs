namespace Tobii.EyeTracking
{
	/// <summary>
	/// Error identification descriptors
	/// </summary>
	public enum DranemexErrorDescriptor
	{
		/// <summary>
		/// The operation was successful.
		/// </summary>
		NoError = 0,

		/// <summary>
		/// Generic error.
		/// </summary>
		InternalError = 1,

		/// <summary>
		/// Calibration could not be performed due to insufficient data.
		/// </summary>
		CalibrationInsufficientData = 2,

		/// <summary>
		/// Some call was disallowed because the interface was not connected.
		/// </summary>
		ConnectionLost = 3,

		/// <summary>
		/// The calibration was aborted
		/// </summary>
		AbortCalibration = 4,

		/// <summary>
		/// Same as NoError
		/// </summary>
		None = NoError
	};

	/// <summary>
	/// Eye specifier.
	/// </summary>
	public enum DranemexEye
	{
		/// <summary>
		/// Specifies both eyes
		/// </summary>
		Both = 0,

		/// <summary>
		/// Specifies left eye
		/// </summary>
		Left = 1,

		/// <summary>
		/// Specifies right eye
		/// </summary>
		Right = 2,

		/// <summary>
		/// Specifies one eye of any kind (used when only "one" camera is present)
		/// </summary>
		OneEyed = 3,

		/// <summary>
		/// Specifies no eyes (also used when no eye tracking device is present)
		/// </summary>
		None = 4
	};

	/// <summary>
	/// Specifies validity of left or right eye's data in the DranemexGazeData message.
	/// </summary>
	/// <remarks>
	/// Two variables in the DranemexGazeData message are declared for each eye. The validity theirof
	/// takes value of one of DranemexEyeValidity.
	/// </remarks>
	public enum DranemexEyeValidity
	{
		/// <summary>
		/// The value is validated
		/// </summary>
		Validity0 = 0,

		/// <summary>
		/// The value is substituted from the past
		/// </summary>
		Validity1 = 1,

		/// <summary>
		/// Not used. Currently equal to 0
		/// </summary>
		Validity2 = 2,

		/// <summary>
		/// Not used. Currently equal to 0
		/// </summary>
		Validity3 = 3,

		/// <summary>
		/// The value is not validated
		/// </summary>
		Validity4 = 4,

		/// <summary>
		/// Names of the validities as the server reads them: valid (0), probable (1), one eye
		/// found without knowing which (2), the other eye interpolated (3), the eye missing (4).
		/// </summary>
		Valid = Validity0,
		Probable = Validity1,
		PredictedGaze = Validity2,
		PredictedInterpolation = Validity3,
		PredictedState = Validity4
	};

	/// <summary>
	/// Specifies how gaze data events are delivered.
	/// </summary>
	public enum DranemexGazeDataDeliveryMode
	{
		/// <summary>
		/// The event is post as the calculation is done (real time)
		/// </summary>
		RealTime = 0,

		/// <summary>
		/// Queues the event until it is posted
		/// </summary>
		Post = 1,

		/// <summary>
		/// Delivers gaze data only when it has changed
		/// </summary>
		OnChange = 2
	};
}
