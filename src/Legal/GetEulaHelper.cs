/*
 * The request body for the agreement fetch, which RequestNewDataOpenBeta serializes to JSON.
 */
namespace Legal
{
    [System.Serializable]
    public class GetEulaHelper
    {
        public string game;
        public string locale;
        public string platform;
        public double timestamp;
    }
}
