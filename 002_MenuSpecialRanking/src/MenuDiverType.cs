/// <summary>
/// Menu screens with string Aliases, where Team through list take 0 to 5; BASE_SELECT and
/// PARAM_SELECT reuse 2 and 3, so they equal Powerup and Parameter and carry the same aliases.
/// </summary>
public enum MenuDiverType {
	[Alias("logo_team")] Team = 0,
	[Alias("logo_leader_select")] Leader,
	[Alias("logo_powerup")] Powerup,
	[Alias("parameter_alpha_text")] Parameter,
	[Alias("logo_evolve")] Evolve,
	[Alias("logo_diverlist")]
	list,
	[Alias("logo_powerup")] BASE_SELECT = Powerup,
	[Alias("parameter_alpha_text")] PARAM_SELECT = Parameter,
}
