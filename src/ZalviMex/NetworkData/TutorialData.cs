namespace ZalviMex.NetworkData
{
	/// <summary>
	/// 튜토리얼 저장 요청
	/// </summary>
	public class RequestSaveTutorial
	{
		/// <summary>
		/// 현재 진행하고 있는 튜토리얼 번호
		/// </summary>
		public int main;
	}

	/// <summary>
	/// 튜토리얼 저장 요청에 대한 응답
	/// </summary>
	public class ResponseSaveTutorial
	{
		/// <summary>
		/// Only a success flag comes back; no tutorial number is returned.
		/// </summary>
		public bool Result;
	}
}
