using System.Collections.Generic;

namespace MaWorld_csver
{
    /// <summary>
    /// シーンに渡す値
    /// </summary>
    public class Parameter
    {
        private Dictionary<string, int> values;

        /// <summary>
        /// The values are copied, so the sender may reuse its dictionary.
        /// </summary>
        public void SetParameter(Dictionary<string, int> values)
        {
            this.values = new Dictionary<string, int>(values);
        }

        /// <summary>
        /// Hands over the last set of values once; null until a new set arrives.
        /// </summary>
        public Dictionary<string, int> GetParameter()
        {
            Dictionary<string, int> result = values;
            values = null;
            return result;
        }
    }
}
