using System;
using System.Collections.ObjectModel;
using System.Data.OleDb;
using System.Windows.Forms;

using Microsoft.AnalysisServices;


namespace LorvaTor
{
	/// 
	/// The Structure of the ArtikelSection "Dimension" is like this :
	/// No	Description		Type
	/// 1	afdrukken
	///		1.1				new introduction
	///		1.2				repeat
	///	2	vrolijk een merry christmate
	///		2.1	BD-Barbie	older
	///		2.2	WiiU-Mario	new introduction
	///	3	voor eens en altijd
	///		3.1	PS-game		new
	///		3.2	BD-Barbie	repeat
	/// Rapport om in te zien welke artikelen verplaatst mogen worden :
	/// Full/Reviewre Artikel Items volgens Artikel Management (Admin > Artikel > Artikel Management)
	///			Artikel Management
	///				Artikel Level 1
	///					Artikel Level 2
	///						Artikel Level 3
	///
	/// Volgende code creeert volgende datastructuur <ArtikelStructuur>
	/// 	MerchandiseLevel.No1
	///			No2.Description
	///		No1.Description
	///					No3.Description
	/// 
		
	public class ArtStruct
	{
		public int no;
		public string description;
		public double navSize;   // NavisionRichting => is only index (double is needed to be conform with other overloaded ArtStruct constructor
		public decimal essSize;	 // EssentialRichting => 10, 20, 25, 30 (decimal is needed to get the correct sorting in Size groups)
		public Collection<ArtStruct> Levels;

		public ArtStruct()
		{
			no = 0;
			description = "";
			navSize = 0;
			essSize = 0;
			Levels = new Collection<ArtStruct>();
		}

		/// <summary>
		/// Only one of navSize or essSize is set, chosen by versie; the other stays 0. Levels is
		/// left null for these child entries.
		/// </summary>
		private ArtStruct(object no, object des, object size, string versie)
		{
			this.no = (int) no;
			description = des as string;
			// Throws when Description is not a string, because the as cast then yields null.
			description = description.TrimEnd();            // Nav "Merchandise Levels" hebben laatste spatie teveel in naam => Deze wordt na "jobs uit dynamics" gestript !

			if (versie == "Native") navSize = (double) size;
			else essSize = (decimal) size;
		}

		public void LoadLevels (Database db, string dbVersie)
		{
			// Haalt alle RetoureBonLevels op, waardoor we Level1 t.e.m. level3 krijgen
			using (OleDbConnection nCon = new OleDbConnection())
			{
			// The connection string is taken from the first data source view of the cube database,
			// so that view must exist.
			nCon.ConnectionString = db.DataSourceViews[0].DataSource.ConnectionString;  nCon.Open();

            OleDbCommand nCom;
            if ( dbVersie == "Native")
            {
                // Om onderstaande "niet native sort" te vermijden zijn linking columns "vertaald" naar tekst en daarenboven gelimiteerd met "No_ > 0"
                nCom = new OleDbCommand("select * from [navMerchandise Level] where [No_] > 0", nCon);
            }
            else
            {
                // Ok, "sommige RetoureBonLevels" die in RetoureHeader gebruikt zijn om artikelgroep te bepalen zijn desnoods verwijderd
                // => moeten hier ook gebruikt worden om na te gaan of het artikel wel in RetoureHeader vermeld staat en dus correct in RetourenGroepStatistiek mag meegenomen worden !
                // => Tegelijk dienen we ze ook te limiteren op No_ > 0  => Op die manier worden automatisch alle dups uitgesloten (bv. No_ = PS met descr PS, PS2 en PS3)
                nCom = new OleDbCommand("select [No_], [Description], [Size] from [All$RetMerchandise Level] where [No_] > 0 group by [No_], [Description], [Size]", nCon);
            }

			using (nCom)
			using (OleDbDataReader nRdr = nCom.ExecuteReader())
			{

			int read = 0;
			while (nRdr.Read())
			{
				read++;

				// Column values are passed as object and cast in the constructor, so a NULL or a
				// type other than int, double or decimal throws an InvalidCastException here.
				Levels.Add(new ArtStruct( nRdr["No_"], nRdr["Description"], nRdr["size"], dbVersie));
			}

			// An empty result is treated as a fatal error, whichever dbVersie query ran.
			if (read == 0)
			{
				throw new System.Exception("[navMerchandise Level] tabel is leeg !\nZorg ervoor dat deze gevuld is met de benodigde \"Merchandise Level\" gegevens vooraleer je verder kan.");
			}
			}
			}
		}
	}
}
