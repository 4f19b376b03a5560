/*
 * Holds one reward points record as plain settable properties with no logic of its own.
 */
namespace POSSPRO_Models
{
    public class RewardPointsDefinition
    {
        public long id { get; set; }
        public string fromDate { get; set; }
        public string tillDate { get; set; }
        public double amountToEarnOnePoint { get; set; }
        public double amountPaidWithOnePoint { get; set; }
        public string notes { get; set; }

        /// <summary>
        /// Strings start empty rather than null, so readers of a new instance never see null text.
        /// </summary>
        public RewardPointsDefinition() {
            id = 0;
            amountToEarnOnePoint = 0;
            amountPaidWithOnePoint = 0;
            fromDate = "";
            tillDate = "";
            notes = "";
        }
    } 
}
