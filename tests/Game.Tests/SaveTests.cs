using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The save file (TelreDor.MarshallFile with MarshallEncrypt), through PersistentData's own save
	/// and its load at the next start.
	public class SaveTests : World
	{
		private string MainFile { get { return Path.Combine(m_DataPath, "levamp.pd2"); } }
		private string BackupFile { get { return Path.Combine(m_DataPath, "levamp.ppd2"); } }

		/// The next start loads the file.
		private void Restart()
		{
			vRestart();
			apoStartGame();
		}

		/// Coins, a flag, and entries of the int, float and string arrays; the load resets each of
		/// them to its default before reading, so what is seen after it came from the file.
		private static void SetProgress()
		{
			PersistentData.vAdjustCoins(1234);
			PersistentData.bHasSeenIntroCinema = true;
			PersistentData.m_RankManagerPoints = 77;
			PersistentData.m_CharmCurseCount[(int)ECharmCurse.Truffle] = 3;
			PersistentData.m_StatsBest[(int)EStat.DistanceTravelled] = 512.5f;
			PersistentData.m_WhippingBoyMobMember[2] = "Gaston";
		}

		private static void AssertProgress()
		{
			Assert.Equal(1234, PersistentData.nCoins);
			Assert.True(PersistentData.bHasSeenIntroCinema);
			Assert.Equal(77, PersistentData.m_RankManagerPoints);
			Assert.Equal(3, PersistentData.m_CharmCurseCount[(int)ECharmCurse.Truffle]);
			Assert.Equal(512.5f, PersistentData.m_StatsBest[(int)EStat.DistanceTravelled]);
			Assert.Equal(new[] { "", "", "Gaston", "", "", "", "", "" }, PersistentData.m_WhippingBoyMobMember);
		}

		private static void AssertDefaults()
		{
			Assert.Equal(0, PersistentData.nCoins);
			Assert.False(PersistentData.bHasSeenIntroCinema);
			Assert.Equal(0, PersistentData.m_RankManagerPoints);
			Assert.Equal(0, PersistentData.m_CharmCurseCount[(int)ECharmCurse.Truffle]);
			Assert.Equal(0f, PersistentData.m_StatsBest[(int)EStat.DistanceTravelled]);
			Assert.Equal("", PersistentData.m_WhippingBoyMobMember[2]);
		}

		/// Changes the file's last byte. Decrypting it changes only that byte (the stream's key moves
		/// on from the bytes before it), and it is padding or the last value (a bool), so nothing
		/// but the checksum can notice it.
		private static void ChangeLastByte(string path)
		{
			byte[] bytes = File.ReadAllBytes(path);
			bytes[bytes.Length - 1] ^= 0x01;
			File.WriteAllBytes(path, bytes);
		}

		[Fact]
		public void SavedProgressIsReadBackAtTheNextStart()
		{
			apoStartGame();
			SetProgress();
			// An entry left null, as the array's initializer leaves it, is saved as an empty one.
			PersistentData.m_WhippingBoyMobMember[5] = null;

			PersistentData.vSave();
			Assert.True(File.Exists(MainFile));
			Assert.Equal(File.ReadAllBytes(MainFile), File.ReadAllBytes(BackupFile));

			Restart();
			AssertProgress();
		}

		[Fact]
		public void ChangedByteIsCaughtByTheChecksumAndTheBackupThenTheDefaultsAreLoaded()
		{
			apoStartGame();
			SetProgress();
			PersistentData.vSave();

			// The damaged file is refused, and its backup is loaded instead.
			ChangeLastByte(MainFile);
			Restart();
			AssertProgress();

			// With the backup damaged too, nothing is loaded: the progress is back to the defaults.
			ChangeLastByte(BackupFile);
			Restart();
			AssertDefaults();
		}
	}
}
