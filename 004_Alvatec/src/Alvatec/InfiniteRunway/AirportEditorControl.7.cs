namespace Alvatec.InfiniteRunway
{
    public partial class AirportEditorControl : Grid
    {
        /// <summary>
        /// Static, so the scenery data model is shared across editor instances.
        /// </summary>
        public static AirportPackageDataModel SceneryDataModel;

        internal static void SetDirty()
        {
            if (SceneryDataModel != null)
            {
                SceneryDataModel.AutoSaveModified = true;
                SceneryDataModel.Modified = true;
            }
        }
    }
}
