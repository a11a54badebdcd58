public static class SocialMedia
{
	//one kind of social share with its texts and rewards
	public class Share
	{
		public string linkName;
		public string caption;
		public string description;
		public int fuelReward;
		public int silverReward;

		public Share(string linkName, string caption, string description, int fuelReward, int silverReward)
		{
			this.linkName = linkName;
			this.caption = caption;
			this.description = description;
			this.fuelReward = fuelReward;
			this.silverReward = silverReward;
		}
	}
}
