using System;
namespace de.lorvetor.belvatra.modules.position
{
    /// <summary>
    /// position module show details delegate
    /// </summary>
    delegate void PositionModuleShowDetails(GPPosition pos);


    /// <summary>
    /// position module show info message delegate
    /// </summary>
    delegate void PositionModuleShowInfo(String info);


    /// <summary>
    /// position module show position delegate
    /// </summary>
    delegate void PositionModuleShowPosition(double x, double y);

    
    /// <summary>
    /// position module show Gauß-Krüger-position delegate
    /// </summary>
    delegate void PositionModuleShowPositionGK(double x, double y);
}
