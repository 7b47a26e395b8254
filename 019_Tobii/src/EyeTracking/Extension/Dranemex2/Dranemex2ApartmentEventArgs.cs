namespace Tobii.EyeTracking.Extension.Dranemex2 {
    using System;

    internal sealed class Dranemex2ApartmentEventArgs<T> : EventArgs where T : class {
        /// <summary>
        /// Initializes a new instance of the <see cref="Dranemex2ApartmentEventArgs&lt;T&gt;"/> class.
        /// </summary>
        internal Dranemex2ApartmentEventArgs(T objRef) {
            Ref = objRef;
        }

        public T Ref { get; set; }
    }
}
