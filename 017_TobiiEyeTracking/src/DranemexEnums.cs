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
		ConnectionLost = 3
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
		Validity4 = 4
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
		Post = 1
	};
}
