/*
 * Minimal interfaces for a result exposing a status and for a callback receiving such a result.
 */
namespace Com.Google.Android.Gms.Common.Api {
	public interface Result {
		Status getStatus();
	}

	public interface ResultCallback<R> where R : Result {
		void onResult(R arg_Result_1);
	}

}
