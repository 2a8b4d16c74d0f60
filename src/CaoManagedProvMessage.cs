/*
 * Holds one provider message record: a number, a value, a timestamp, a description, a source and a
 * destination. The five constructors chain into the six-argument one. That constructor fills any
 * omitted text fields with string.Empty and an omitted timestamp with the local time from
 * DateTime.Now. The overridden read-only properties return exactly what the constructor stored,
 * and no member of the class changes the fields afterwards.
 */
using System;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.LanroNor.NextageOpen
{
    /// <summary>
    /// ComVisible with a fixed Guid gives the class a stable COM identity. ClassInterfaceType.None
    /// means no class interface is generated, so COM callers reach it through the interfaces it
    /// implements. Serializable lets the runtime serialize the fields, which needs the object held
    /// in _value to be serializable too.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("4d820fc2-4bf5-422a-8235-50f4e968f080")]
    [Serializable]
    public class CaoManagedProvMessage : CaoManagedProvMessageBase
    {
        /// <summary>
        /// Backing stores for the properties below; they are assigned only in the six-argument
        /// constructor.
        /// </summary>
        private int _number;
        private object _value;
        private DateTime _datetime;
        private string _description;
        private string _source;
        private string _destination;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="number"></param>
        /// <param name="value"></param>
        public CaoManagedProvMessage(int number,
                                        object value)
            : this(number, value, System.DateTime.Now, string.Empty, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="number"></param>
        /// <param name="value"></param>
        /// <param name="datetime"></param>
        public CaoManagedProvMessage(int number,
                                    object value,
                                    DateTime datetime)
            : this(number, value, datetime, string.Empty, string.Empty, string.Empty)
        { }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="number"></param>
        /// <param name="value"></param>
        /// <param name="datetime"></param>
        /// <param name="description"></param>
        public CaoManagedProvMessage(int number,
                                    object value,
                                    DateTime datetime,
                                    string description)
            : this(number, value, datetime, description, string.Empty, string.Empty)
        { }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="number"></param>
        /// <param name="value"></param>
        /// <param name="datetime"></param>
        /// <param name="description"></param>
        /// <param name="source"></param>
        public CaoManagedProvMessage(int number,
                                    object value,
                                    DateTime datetime,
                                    string description,
                                    string source)
            : this(number, value, datetime, description, source, string.Empty)
        { }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="number"></param>
        /// <param name="value"></param>
        /// <param name="datetime"></param>
        /// <param name="description"></param>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        public CaoManagedProvMessage(int number,
                                    object value,
                                    DateTime datetime,
                                    string description,
                                    string source,
                                    string destination)
        {
            // Every shorter constructor ends here; for example, new CaoManagedProvMessage(7, v)
            // arrives as (7, v, System.DateTime.Now, "", "", ""). Arguments are stored as passed:
            // a null description stays null, and the value object is kept by reference.
            _number = number;
            _value = value;
            _datetime = datetime;
            _description = description;
            _source = source;
            _destination = destination;
        }

        protected override void DisposeManagedObjects()
        {
            //not implemented
        }

        protected override void DisposeUnmanagedObjects()
        {
            //not implemented
        }

        public override void Clear()
        {
            //not implemented
        }

        public override void Reply(object vntData)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Returns the stored DateTime boxed as object. Because this member is named DateTime, a
        /// bare DateTime.Now in an expression inside the class would bind to this property, so the
        /// constructor chain writes System.DateTime.Now.
        /// </summary>
        public override object DateTime
        {
            get { return _datetime; }
        }

        public override string Description
        {
            get { return _description; }
        }

        public override string Destination
        {
            get { return _destination; }
        }

        public override int Number
        {
            get { return _number; }
        }

        public override string Source
        {
            get { return _source; }
        }

        /// <summary>
        /// Returns the same object reference handed to the constructor, with no conversion.
        /// </summary>
        public override object Value
        {
            get { return _value; }
        }
    }
}
