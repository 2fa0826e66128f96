// Stand-in for Unity Test Tools' UnityTest.TestResult (only named by ITestRunnerCallback).
namespace UnityTest
{
	public class TestResult
	{
	}
}
