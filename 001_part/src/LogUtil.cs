// InventoryGUI.ButtonsAndDialogs imports this namespace ("using LogUtil;"). The logging it stood
// for is the global LogMgr and its LogCategory, which every file reaches without an import, so the
// namespace holds no types of its own.
namespace LogUtil
{
}
