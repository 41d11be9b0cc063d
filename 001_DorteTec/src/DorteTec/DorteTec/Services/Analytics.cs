/*
 * Holds a timeout value under the analytics constants.
 */
namespace DorteTec.Services.Interfaces
{
	public static class AnalticsConstatnts
    {
		public static int Timeout = 108000;
	}
}
