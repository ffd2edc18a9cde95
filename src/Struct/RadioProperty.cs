using System.ComponentModel;

namespace Norremex.Gpro.Struct
{
    /// <summary>
    /// One live receiver value as the device reports it. UIValue is (Value - offset) / zoom; for
    /// a channel, raw 0 to 2048 around 1024 shows -100 to 100.
    /// </summary>
    public class RadioProperty : INotifyPropertyChanged
    {
        private ushort value;
        public readonly float zoom;
        public readonly float offset;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The value starts at the offset, so UIValue starts at 0.
        /// </summary>
        public RadioProperty(float zoom, float offset)
        {
            this.zoom = zoom;
            this.offset = offset;
            this.value = (ushort)offset;
        }

        public ushort Value
        {
            get { return this.value; }
            set
            {
                this.value = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Value"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("UIValue"));
                }
            }
        }

        public float UIValue
        {
            get { return (this.value - this.offset) / this.zoom; }
        }
    }
}
