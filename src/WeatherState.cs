/// <summary>
/// Six weather states ordered from stormy to hot; Environment steps only between neighbouring
/// values.
/// </summary>
enum WeatherState { stormy, rainy, cloudy, fair, sunny, hot, };
