namespace FTM.Media.Views
{
    public enum SpotDimmingType
    {
        None,       // Don't dim this spot
        FirstSpot,  // This spot is the first spot of multiple spots
        MiddleSpot, // This spot is one of the middle spots
        LastSpot,   // The spot is the last spot of multiple spots
        SingleSpot, // There is only one spot
        WholeSpot = SingleSpot,
        RightBottomSpot = FirstSpot,
        LeftBottomSpot = MiddleSpot,
        LeftTopSpot = LastSpot,
    }
}
