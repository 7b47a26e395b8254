namespace ZalreRia.SharedComponents.Shortcuts.Predefined
{
    /// <summary>
    /// The predefined actions every product has. Each static property returns one instance, so
    /// actions compare by reference; subclasses add their own in the same way.
    /// </summary>
    public class PredefinedAction : IPredefinedAction
    {
        private static PredefinedAction cancel;
        private static PredefinedAction copy;
        private static PredefinedAction cut;
        private static PredefinedAction paste;
        private static PredefinedAction undo;
        private static PredefinedAction selectAll;
        private static PredefinedAction charms;
        private static PredefinedAction cortana;

        protected PredefinedAction() : this(string.Empty) { }

        protected PredefinedAction(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public static IPredefinedAction Cancel
        {
            get { return cancel ?? (cancel = new PredefinedAction("Cancel")); }
        }

        public static IPredefinedAction Copy
        {
            get { return copy ?? (copy = new PredefinedAction("Copy")); }
        }

        public static IPredefinedAction Cut
        {
            get { return cut ?? (cut = new PredefinedAction("Cut")); }
        }

        public static IPredefinedAction Paste
        {
            get { return paste ?? (paste = new PredefinedAction("Paste")); }
        }

        public static IPredefinedAction Undo
        {
            get { return undo ?? (undo = new PredefinedAction("Undo")); }
        }

        public static IPredefinedAction SelectAll
        {
            get { return selectAll ?? (selectAll = new PredefinedAction("SelectAll")); }
        }

        public static IPredefinedAction Charms
        {
            get { return charms ?? (charms = new PredefinedAction("Charms")); }
        }

        public static IPredefinedAction Cortana
        {
            get { return cortana ?? (cortana = new PredefinedAction("Cortana")); }
        }

        /// <summary>
        /// The name, so an icon key can be built as prefix + action.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
