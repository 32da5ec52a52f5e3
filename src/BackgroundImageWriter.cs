/*
 * Writes a byte array to disk: a caller sets the target path with WithFinalPath, which returns the
 * same instance so calls chain, and then calls Write.
 */
using System;
using System.IO;
using System.Timers;
using Illusion;
using Illusion.Game;
using IllusionPlugin;
using UnityEngine;

namespace HomeShot
{
	class BackgroundImageWriter
	{

		private byte[] data;
		private string temporaryAppendFile;
		private string finalPath;

		public BackgroundImageWriter(byte[] data)
			: this(data, null)
		{

		}

		public BackgroundImageWriter(byte[] data, string temporaryAppendFile)
		{
			this.data = data;
			this.temporaryAppendFile = temporaryAppendFile;
		}

		public void Write()
		{

			Console.WriteLine("HoneyShot to {0}", finalPath);
			// finalPath must be set before this call; any existing file at that path is
			// overwritten.
			System.IO.File.WriteAllBytes(finalPath, data);
		}

		public BackgroundImageWriter WithFinalPath(string finalPath)
		{
			this.finalPath = finalPath;
			return this;
		}
	}
}
