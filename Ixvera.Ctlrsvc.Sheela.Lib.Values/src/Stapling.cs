namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    /// <summary>Represents stapling paramerers</summary>
    public struct Stapling
    {
        public FinishingPosition StaplePosition { get; set; }
        public int StapleAmount { get; set; }

        /// <summary>Create a finisher stapling setting</summary>
        /// <param name="finisherPosition">The position on the paper to staple</param>
        /// <param name="stapleAmount">How many staples to place</param>
        public Stapling(FinishingPosition finisherPosition, int stapleAmount)
        {
            StaplePosition = finisherPosition;
            StapleAmount = stapleAmount;
        }

        public override string ToString()
        {
            return $"Stapling({StaplePosition}, {StapleAmount})";
        }
    }
}
