/// <summary>
/// Nine behaviour states covering roaming, perching, combat, fleeing and being gone.
/// </summary>
enum States { wander, moveTo, hover, perch, attack, defend, flee, fleeing, gone, }
