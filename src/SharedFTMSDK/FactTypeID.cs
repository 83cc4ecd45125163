// Fact type names of the program's public interface, mapped onto the data model's fact types.
namespace SharedFTMSDK
{
    public static class FactTypeID
    {
        public const TaldaTor.Shared.Interfaces.FactTypeID BIRTH = TaldaTor.Shared.Interfaces.FactTypeID.Birth;
    }
}
