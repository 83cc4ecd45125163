// The program's shared library is declared once under TaldaTor.Shared.*; these imports let the files that use
// its older MyFamily.Shared.* spelling reach the same types.
global using TaldaTor.Shared;
global using TaldaTor.Shared.Interfaces;
global using TaldaTor.Shared.Data;
global using TaldaTor.Shared.HistoricalWeather;
global using TaldaTor.Shared.CustomDataProviders;
