namespace Fishbowl
{
    /// <summary>
    /// The average of the last sampleCount values added.
    /// </summary>
    public class RollingAverage
    {
        float[] sampleValues;
        int sampleCount;
        int currentPosition;
        float valueSum;

        public RollingAverage(int sampleCount)
        {
            sampleValues = new float[sampleCount];
        }

        public void AddValue(float newValue)
        {
            // The oldest value drops out of the sum once the buffer is full.
            valueSum += newValue - sampleValues[currentPosition];
            sampleValues[currentPosition] = newValue;

            currentPosition = (currentPosition + 1) % sampleValues.Length;

            if (sampleCount < sampleValues.Length)
                sampleCount++;
        }

        public float AverageValue
        {
            get { return sampleCount == 0 ? 0 : valueSum / sampleCount; }
        }
    }
}
