/*
 * Statistics payload carrying an error message plus the player's star count.
 */
namespace Statistics
{
    class ErrorParameters : Parameters.StatParameters
    {
        public ErrorParameters(string error, int stars)
            : base(stars)
        {
            this.error = error;
        }
        public string error;
    }
}
