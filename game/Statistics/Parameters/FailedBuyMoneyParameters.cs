/*
 * Payload for a failed in-app money purchase: the purchase fields handled by BuyMoneyParameters
 * plus a free-text reason for the failure.
 */
using System;

namespace Statistics.Parameters
{
    [Serializable]
    internal class FailedBuyMoneyParameters : BuyMoneyParameters
    {
        public string reason;

        public FailedBuyMoneyParameters(float real, string storePrice, float ingame, int paymentType, string inappId, string transactionId, string reason, int playerStars)
            :base(real, storePrice, ingame, paymentType, inappId, transactionId, playerStars)
        {
            this.reason = reason;
        }
    }
}
