/*
 * Translates a numeric file-open mode and attribute word into four flag values, dwAccess, dwShare,
 * dwCreate and dwAttributes, plus an lWild marker, all computed once in the constructor and read
 * back from public fields. For example mode 0x00010042 sets lWild, then gives dwAccess 0xC0000000,
 * dwShare 3 and dwCreate 3.
 */
#pragma warning disable 1591


using System.Linq;
using Vulcan;
using Vulcan.Internal;
using Vulcan.Runtime;
using _Array = Vulcan.__Usual;
using _Codeblock = Vulcan.__Usual;
using _Date = Vulcan.__Usual;
using _Logic = Vulcan.__Usual;
using _String = Vulcan.__Usual;
using _Symbol = Vulcan.__Symbol;

using VO=Vulcan;
   
// ------------------------------------------------------------------
//
//  VulcanFileMode
//
//  This class is from CAVO (Clipper New File Modes)
//
// ------------------------------------------------------------------
internal class VulcanFileMode
{
	// Constructors
	public  VulcanFileMode( uint dwInMode, uint dwInAttributes )
	{
		//for support of Clipper New File Mode
		if ((dwInMode & 0x00010000) == 0x00010000)
		{
			this.lWild = true;
			// Subtracting is exact because the bit was just found set; the tests below see the
			// mode without it.
			dwInMode -= 0x00010000;	
		}
		else
			this.lWild = false;	
	
		
		if (dwInAttributes != 0)
			this.dwAttributes = dwInAttributes;
		else
		{
			// A zero attribute word is replaced by the fixed default 0x10000000 | 0x00000080.
			this.dwAttributes = 0x10000000 | 0x00000080;
		}
		// Bit 0x2 adds 0x40000000 to this base, while bit 0x1 alone replaces it, so modes 0, 1 and
		// 2 give 0x80000000, 0x40000000 and 0xC0000000.
		this.dwAccess = 0x80000000;
		//      Split into read only and write only
		if ( ( dwInMode & 0x00000002 ) == 0x00000002)
			this.dwAccess += 0x40000000;
		else
			if ( ( dwInMode & 0x00000001 ) == 0x00000001)
				this.dwAccess = 0x40000000;
			
		this.dwCreate = 3;
		// Bit 0x1000 overrides both the create value and the access computed above.
		if ((dwInMode & 0x00001000) == 0x00001000) // USUAL Option for FO_Append
		{
			this.dwCreate = 2 ;
			this.dwAccess = 0xC0000000 ;
		}
		this.dwShare = 0;
		//
		uint lShare;
		// Only bits 0x70 count for sharing; 0x50, 0x60 and 0x70 match no branch and leave dwShare
		// at 0.
		lShare = 0x00000070;
		lShare &= dwInMode ;
		if (lShare == 0x00000040 )
			this.dwShare = 0x00000003;
		else
			if (lShare == 0x00000020 )
				this.dwShare = 0x00000001;
			else
				if (lShare == 0x00000030  )
					this.dwShare   =  0x00000002;
				else
					if (lShare == 0x00000010 )
						this.dwShare = 0;
					else
						if (lShare == 0)
							this.dwShare = 0;
	}
	// Instance Fields
	public bool lWild;
	public uint dwAttributes;
	public uint dwAccess;
	public uint dwCreate;
	public uint dwShare;
}
#pragma warning restore 1591
