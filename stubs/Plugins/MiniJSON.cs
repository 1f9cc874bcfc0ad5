// Stand-in for the MiniJSON plugin's namespace: imported by the game but nothing in it is used.
namespace MiniJSON
{
}
