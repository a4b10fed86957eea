/*
 * A word list for checking user input is kept as one comma-separated literal and split into an
 * array when the class is initialized. The write-only Words setter puts extra words in front of
 * that array. Each assignment adds words again, and existing entries are never removed.
 */
using System;
using System.Linq;

namespace Alvatec.InfiniteRunway.Persistent_Data.Cloud
{
	public static class UserInputChecker
	{
		private static string list = "aaliyaluba,abaadoo,abd,abduael,abilounsexsg,abitanret,abou,abucuntan,ackmudi,acknellusit,acres,adkhgemmel,advall,aenemd,aeppnethmelo,afgodi,agemer,agthaahl,aktang,aksadd,alddaz,alimussersch,alimy,almaakak,almendresr,alrrim,altusse,alu,alwunti,amaatumisc,amandex,aminedgbssajk,amni,amor,angng,antaam,aouw,arafnissuqlet,arduph,arillian,arisi,armasoc,arsidlem,artilpoljqo,ascalt,aspkysyab,assa,assstact,atatheranord,ativiua,atlantavolk,atnavocdr,atyporwozin,aukoinsghdd,aureeb,arse,arsomaravedx,arsonyesjj,aush,ausonionti,autorbaseik,avandf,av,awaundka,bacisnurtelclr,badkidior,badyid,baafenthad,bahgr,bainnd,bassor,baarbeibocu,bamarat,barseur,barseekq,basiwain,basdfo,bass,basoklhash,bastenr,bastiodown,basfilliqsf,bastilite,bastr,bat,bbogwu,bbule,bcontount,beakainoguinip,beakichkuwu,beakr,beatyrant,beatheir,becajaglre,bebzb,beechg,beehjugsewibwi,beekgueabkibilict,beekm,beerrasemnx,beerrur,begm,beihedrvaasti,beihn,belelz,belgujzt,bellrerrorxz,benanghsh,benatetoqoqz,benbitemhyneri,bendeilnf,benisitrag,benon,berrbergundt,bescsenti,besgrootywaghalm,besmuni,beteumpshvy,bewef,bewuimduomsnssno,bexualjewzc,beard,bicaraodsauasiagd,bicuryear,bientlikey,biepiwex,bier,biewsl,biitawbreju,bige,bift,bigtundiag,bigt,bigtundgugcahdgohepy,biikjriaticort,bikgouwi,bikvi,bikrgasasewislb,biksaqh,bikoswur,bil,billeh,bilethy,bilrikm,bior,bindbajatyslt,bionniztyrt,birdmarinisv,birksl,biteih,bittyhok,bl,blacna,blackkyshorsnmy,blackkweegupwpld,blackkwahinedxa,blacklungdon,blaifinsjrksl,blaiksomia,blaincebnuro,blaincerraszxms,blairsupremnxd,blairgummzr,blak,blassydogidd,blasterniijklor,blastllnissuqlet,blastersardtsrpp,bls,blazzzerwollp,blazznerdjjj,blazzadn,blazzanus,blazzzeloghubowsku,bling,blkbirdboqyinaep,bltymb,bobrhrugintawmco,bock,bodrbljrboltc,bojgdcksnog,bollotuinorioc,bolloyachteew,bondsonsuspqro,bondsonnatomqmzm,boner,bongsohmawt,bonngn,bonothrartd,borrngure,bosno,bougrqcg,boyfrojogpej,boysenvyeoeoch,bran,brigulemr,brintangt,brinttllypc,brinttdonqcamb,brithn,britsc,britisrmardq,britpotatehmh,brnirh,bropbemtes,broowmcbo,broowmefnso,broowmuffowqwex,bystoettrodwar,bstomourhpotatehmh";
		/// <summary>
		/// Static initializers run in textual order, so list is already assigned here. Split keeps
		/// every piece as written, with no trimming.
		/// </summary>
		private static string[] list2 = UserInputChecker.list.Split(',');

		public static string[] Words
		{
			set
			{
				// Concat throws ArgumentNullException for a null value, and duplicates are kept.
				// For example, assigning {"x","y"} to a three-word array gives five words, with x
				// and y first.
				list2 = value.Concat(list2).ToArray();
			}
		}
	}
}
