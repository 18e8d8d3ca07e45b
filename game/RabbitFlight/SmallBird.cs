/*
 * Bird whose speed comes from Config's SmallBirdSpeed setting.
 */
namespace RabbitFlight
{
    public class SmallBird : Bird
    {
        protected override float Speed
        {
            get
            {
                return Config.Instance.SmallBirdSpeed;
            }
        }
    }
}
