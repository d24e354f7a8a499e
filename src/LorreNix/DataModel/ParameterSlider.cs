/*
 * Stores a slider's current value together with its min, max and step. Nothing here clamps Value
 * to the range or snaps it to Step, and with the parameterless constructor Min is 0 and Max is 1.
 */
using UnityEngine;

namespace LorreNix.DataModel
{
    public class ParameterSlider
    {
        public ParameterSlider()
        {

        }

        public ParameterSlider(float v, float mi, float ma, float st)
        {
            Value = v;
            Min = mi;
            Max = ma;
            Step = st;
        }

        private float value;
        public float Value { get => value; set => this.value = value; }
        
        private float min;
        public float Min { get => min; set => min = value; }
        
        private float max = 1f;
        public float Max { get => max; set => max = value; }
        
        private float step;
        public float Step { get => step; set => step = value; }
    }
}
