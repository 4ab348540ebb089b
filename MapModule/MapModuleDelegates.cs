/*
 * Delegate signatures that other modules use to drive the map module: clearing and redrawing it,
 * inserting a map image at a position, showing a position, adding POIs and waypoints, and reading
 * the map's height and width.
 */
namespace de.lorvetor.belvatra.modules.map
{
	//delegates used by other modules to trigger events
	internal delegate void MapModuleUpdatePrecision(double precision);
	internal delegate void MapModuleUpdateStaticContent();
	internal delegate void MapModuleClearMap();
	internal delegate void MapModuleInsertMapImage(string mapImagePath, int insX ,int insY);
	internal delegate void MapModuleShowPosition(string info, double gkx, double gky);
	internal delegate void MapModuleUpdateView();
	internal delegate void MapModuleAddStaticPoi(helper.MapPoi poi);
	internal delegate void MapModuleAddStaticWaypoint(Waypoint waypoint);
	
	internal delegate int MapModuleGetMapHeight();
	internal delegate int MapModuleGetMapWidth();
	
}
