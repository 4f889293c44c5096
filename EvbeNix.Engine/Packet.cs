namespace EvbeNix.Engine
{
	/// <summary>
	/// One chunk of received stream bytes, queued in the SyncBucket. SequenceNumber identifies the
	/// connection it came from; MetaInterval is that connection's icy-metaint.
	/// </summary>
	public class Packet
	{
		private int sequenceNumber;
		private int metaInterval;
		private byte[] data;

		public Packet(int sequenceNumber, int metaInterval, byte[] data)
		{
			this.sequenceNumber = sequenceNumber;
			this.metaInterval = metaInterval;
			this.data = data;
		}

		public int SequenceNumber
		{
			get { return sequenceNumber; }
		}

		public int MetaInterval
		{
			get { return metaInterval; }
		}

		public byte[] GetData()
		{
			return data;
		}
	}
}
