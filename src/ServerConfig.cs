using System;
using System.Collections.Generic;

/// <summary>
/// Basic structure for filling out server variables.
/// </summary>
public class ServerConfig {
	/// <summary>
	/// The current date of the server.
	/// </summary>
	public DateTime date;
	/// <summary>
	/// Table of user achievements.
	/// </summary>
	/// <value>The user rewards.</value>
	public Dictionary<string, object>[] userRewards;
	/// <summary>
	/// Rewards given to the user for being a member.
	/// </summary>
	/// <value>The member rewards.</value>
	public Dictionary<string, object> memberRewards;
}
