/*
 * Derives a byte key from a password and an optional additional key, then serves it as two cycling
 * streams: one read forwards and one read backwards. The key is built once in the constructor
 * through a layout step and three mixing passes; afterwards only the two read positions change.
 */
using System;

namespace QUARAREN.Security
{
	public sealed class KeyCode
	{
		private byte[] key;
		private int index=0;
		private int indexChange=0;

		public KeyCode(byte[] passwordKey, byte[] additionalKey)
		{
			this.SetKey(passwordKey, additionalKey);
		}

		/// <summary>
		/// A null or empty password throws. All byte arithmetic below wraps modulo 256.
		/// </summary>
		private void SetKey(byte[] passwordKey, byte[] additionalKey)
		{
			if(passwordKey!=null && passwordKey.Length>0)
			{
				if(additionalKey!=null && additionalKey.Length>0)
				{
					// Password, additional key and password again fill 2p + a + 2 slots. The two
					// extra trailing slots start at zero and get values only from the mixing
					// passes; for p = 3 and a = 20 the key has 30 bytes.
					this.key=new byte[passwordKey.Length*2+additionalKey.Length+4];
					int x=0;
					key[x]=passwordKey[passwordKey.Length-1];x++;
					key[x]=passwordKey[0];x++;
					int i;
					for(i=0;i<passwordKey.Length;i++)
					{
						key[x]=passwordKey[i];x++;
					}
					for(i=0;i<additionalKey.Length-1;i++)
					{
						key[x]=additionalKey[i];x++;
					}
					key[x]=additionalKey[additionalKey.Length-1];x++;
					for(i=1;i<passwordKey.Length;i++)
					{
						key[x]=passwordKey[i];x++;
					}
					key[x]=passwordKey[0];x++;
				}
				else
				{
					// Without an additional key, the layout fills 2p + 4 of the 2p + 5 slots.
					this.key=new byte[passwordKey.Length*2+5];
					int x=0;
					key[x]=passwordKey[0];x++;
					key[x]=passwordKey[passwordKey.Length-1];x++;
					int i;
					for(i=0;i<passwordKey.Length;i++)
					{
						key[x]=passwordKey[i];x++;
					}
					key[x]=passwordKey[passwordKey.Length-1];x++;
					key[x]=passwordKey[passwordKey.Length-1];x++;
					for(i=1;i<passwordKey.Length;i++)
					{
						key[x]=passwordKey[i];x++;
					}
					key[x]=passwordKey[passwordKey.Length-1];x++;
				}
				
				int y=0;
				int i2;
				// Adds the password bytes cyclically over the whole key.
				for(i2=0;i2<key.Length;i2++)
				{
					if(y>=passwordKey.Length)
					{
						y=0;
					}
					key[i2]+=passwordKey[y];
					y++;
				}
				short fxCode=0;
				int yValue=0;
				// fxCode cycles 0 to 9 and picks the operation. It is 0 at the first byte, and
				// back-references reach at most four bytes behind only from position 9 on, so
				// every index stays in range.
				for(i2=0;i2<key.Length;i2++)
				{
					switch(fxCode)
					{
						case 1:
							key[i2]-=key[i2-1];
							yValue+=2;
							break;
						case 2:
							key[i2]+=key[i2-1];
							yValue+=1;
							break;
						case 3:
							key[i2]+=(byte)(passwordKey[yValue]+key[i2-1]);
							break;
						case 4:
							key[i2]+=key[i2-3];
							break;
						case 5:
							key[i2]+=(byte)(key[i2-3]+6);
							break;
						case 6:
							key[i2]+=key[i2-2];
							yValue+=3;
							break;
						case 7:
							key[i2]-=passwordKey[yValue];
							break;
						case 8:
							key[i2]-=key[i2-2];
							break;
						case 9:
							key[i2]+=key[i2-4];
							yValue=0;
							break;
					}
					fxCode++;
					if(fxCode>9)
					{
						fxCode=0;
					}
					yValue+=1;
					if(yValue>=passwordKey.Length)
					{
						yValue=0;
					}
				}
				// fxCode and yValue carry over from the previous pass rather than restarting.
				for(i2=0;i2<key.Length;i2++)
				{	
					switch(fxCode)
					{
						case 1:
							key[i2]-=passwordKey[yValue];
							break;
						case 2:
							key[i2]+=passwordKey[yValue];
							break;
						case 3:
							key[i2]-=passwordKey[yValue];
							break;
						case 4:
							key[i2]+=passwordKey[yValue];
							break;
						case 5:
							key[i2]-=passwordKey[yValue];
							break;
						case 6:
							key[i2]+=passwordKey[yValue];
							break;
						case 7:
							key[i2]-=passwordKey[yValue];
							break;
						case 8:
							key[i2]+=passwordKey[yValue];
							break;
						case 9:
							key[i2]+=passwordKey[yValue];
							break;
					}
					fxCode++;
					if(fxCode>9)
					{
						fxCode=0;
					}
					yValue+=1;
					if(yValue>=passwordKey.Length)
					{
						yValue=0;
					}
				}
				index=0;
				indexChange=key.Length-1;
			}
			else
			{
				throw new Exception("PasswordKey nicht zugewiesen");
			}
		}

		public void Reset()
		{
			index=0;
			indexChange=key.Length-1;
		}

		/// <summary>
		/// Walks forwards and wraps to 0 after the last byte.
		/// </summary>
		public byte GetNextByte()
		{
			if(index>=key.Length)
			{
				index=0;
			}
			byte r=key[index];
			index++;
			return r;
		}

		/// <summary>
		/// Walks backwards from the last byte and wraps back to it; its position is independent of
		/// GetNextByte.
		/// </summary>
		public byte GetNextChangeByte()
		{
			if(indexChange<0)
			{
				indexChange=key.Length-1;
			}
			byte r=key[indexChange];
			indexChange--;
			return r;
		}
	}
}
