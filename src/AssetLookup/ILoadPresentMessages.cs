namespace AssetLookup
{
	/// <summary>
	/// An object told before and after a loader presents it, so that it can show all its parts meanwhile.
	/// </summary>
	public interface ILoadPresentMessages
	{
		void OnWillPresentForLoad();

		void OnDidPresentForLoad();
	}
}
