// Stand-in for the SmartLocalization plug-in: the game only names its namespace.
namespace SmartLocalization
{
}
