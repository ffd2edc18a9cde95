/*
 * Observable float setting that stores a raw value and exposes it to bindings through a linear UI
 * mapping, with its limits, default and beginner preset fixed at construction. Every write through
 * Value or UIValue raises a change for UIValue, the name bindings listen to.
 */
using System;
using System.ComponentModel;

using System.Windows.Markup;
using System.Windows.Resources;
using System.Resources;
namespace Norremex.Gpro.Struct
{
    public class Property : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler propertyChanged;
        /// <summary>
        /// Raw value; neither setter clamps it to minValue or maxValue.
        /// </summary>
        private float value;

        /* initialize */
        public readonly byte[] matrix;  
        public readonly float minValue;  /* var Min */
        public readonly float maxValue;  /* var Max */
        public readonly float defaultValue;
        public readonly float beginner;  /* Beginner */
        public readonly float zoom;      /* var Ratio , Cal UIValue */
        public readonly float offset;    /* var  Cal UIValue  */         


        /// <summary>
        /// Full constructor; the value starts at defaultValue.
        /// </summary>
        public Property(byte matrix1,byte matrix2, float minValue, float maxValue, float defaultValue, float beginner,float zoom, float offset)
        {
            this.value = defaultValue;
            this.matrix = new byte[2] { matrix1, matrix2 };
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.defaultValue = defaultValue;
            this.beginner = beginner;
            this.zoom = zoom;
            this.offset = offset;
        }

        /// <summary>
        /// Without a beginner argument, the beginner preset equals the default, so Beginner() and
        /// Clear() then do the same thing.
        /// </summary>
        public Property(byte matrix1,byte matrix2, float minValue, float maxValue, float defaultValue, float zoom, float offset)
        {
            this.value = defaultValue;
            this.matrix = new byte[2]{ matrix1 , matrix2};
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.defaultValue = defaultValue;
            this.beginner = defaultValue;
            this.zoom = zoom;
            this.offset = offset;
        }

        /// <summary>
        /// Raises the change under the name UIValue, not Value, so UIValue bindings refresh after
        /// raw writes.
        /// </summary>
        public float Value
        {
            get { return this.value; }
            set
            {
                this.value = value;

                // OnPropertyChanged
                if (this.propertyChanged != null) 
                    this.propertyChanged(this, new PropertyChangedEventArgs("UIValue"));
            }
        }

        /// <summary>
        /// The getter maps raw to UI as (value - offset) / zoom and the setter inverts it. Example:
        /// with zoom 2 and offset 10, raw 30 gives UIValue 10, and setting UIValue 10 stores 30.
        /// </summary>
        public float UIValue
        {
            get
            { 
                return (this.value - this.offset) / this.zoom; 
            }
            set
            {
                /* adjust */
                this.value = value * this.zoom + offset;

                if (this.propertyChanged != null)
                    this.propertyChanged(this, new PropertyChangedEventArgs("UIValue"));

            }
        }

        /// <summary>
        /// Dividing by a negative zoom reverses order, so the raw minimum then gives the UI
        /// maximum. Example: with min 0, max 100, offset 0 and zoom -1, UIMaxValue is 0 and
        /// UIMinValue is -100.
        /// </summary>
        public float UIMaxValue
        {
            get
            {
                return ((this.zoom >= 0 ? this.maxValue : this.minValue) - this.offset) / this.zoom;
            }
        }

        public float UIMinValue
        {
            get
            {
                return ((this.zoom >= 0 ? this.minValue : this.maxValue) - this.offset) / this.zoom;
            }
        }


        public void Clear()
        {
            Value = defaultValue;
        }
		
		public void Beginner()
        {
            Value = beginner;
        }


        /// <summary>
        /// Compares only the raw values using float.Equals, and a null argument gives false; this
        /// is an overload, not an override of object.Equals.
        /// </summary>
        public bool Equals(Property p)
        {
            if (p == null)  return false;
            return Value.Equals(p.Value);
        }


        /// <summary>
        /// Explicit accessors store handlers in the private delegate that both setters invoke.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this.propertyChanged += value;
            }
            remove
            {
              this.propertyChanged -= value;
            }
        }
    }
}
