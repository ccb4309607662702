/*
 * Platform services reached through DependencyService. They cover app closing, identifiers, stored
 * settings, sounds, scanner control, toast alerts, keyboard hiding, version and build, and
 * downloads.
 */
namespace Receiving
{
	public interface IMessage
	{

        void Close_App();

		string GetIdentifier();

		bool WriteSettings(string value);

		bool ReadSettings(out string value);

		void LoadSounds();

		void PlayPain();

		void UpdateScannerSound(int beepType);

		void PlayClick();

		void LongAlert(string message);

		void ShortAlert(string message);

		void SetVolume(double volume);

		void SetScannerState(MainSettings.ScannerStateType stateType);

		string GetVersion();

		void StopScan();

		bool InternetConnectionValid();

		void ResumeScanner();

		void SleepScanner();

		void StartDownload();

		void HideKeyboard();

		void InstallApk(string apkname);

		int GetBuild();
	}
}
