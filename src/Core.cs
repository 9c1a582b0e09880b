/*
 * Static helpers for a hex-style board whose cells are child objects named "r{row}c{col}" under a
 * parent GameObject. ValidateRowCol decides whether two cells are neighbours: cells in the same
 * column sit two rows apart, and cells in adjacent columns are offset by one row. The recursive
 * searches collect connected cells into the shared static lists sameColor and sameNumbers. Those
 * lists also act as the visited set, and nothing in this class clears them, so a caller has to
 * empty them before each new search. GetGemsToMoveByStringList turns a set of removed cell names
 * into per-column removal counts and new rows for the cells above that fall.
 */
using UnityEngine;
using System;
using System.Collections;

public class Core {
	
	public Core(){
	}
	
	/// <summary>
	/// Filled by both SetSameColorByHexa and SetSameColorRockByHexa; membership here is what stops
	/// the recursion from revisiting a cell.
	/// </summary>
	public static ArrayList sameColor  = new ArrayList();
	public static ArrayList sameNumbers  = new ArrayList();
	
	public static bool ValidateRowCol(GemClass gemBegan, GemClass gemEnded){
		return ValidateRowColHexa( gemBegan,  gemEnded);
	}
	
	/// <summary>
	/// Only the target's kind is checked, never the start's. Example from r5c3: valid targets are
	/// r3c3 and r7c3 in the same column, and r4c2, r6c2, r4c4, r6c4 in the adjacent columns; r5c4
	/// fails because the row must differ by exactly one.
	/// </summary>
	static bool ValidateRowColHexa(GemClass gemBegan, GemClass gemEnded){
		if(gemEnded.IsBlack() || gemEnded.IsBlocked() || gemEnded.IsHelp() || gemEnded.IsRock() || gemEnded.IsTreasure()){
			return false;
		}
		
		int row = gemBegan.row;
		int col = gemBegan.col;
		int initRow = 0;
		int endRow = 0;
		
		int rowTo = gemEnded.row;
		int colTo = gemEnded.col;
		
		if(col == colTo){
			initRow = row-2;
			endRow = row+2;
			
			if(initRow == rowTo || endRow == rowTo ){
				return true;
			}
			
			return false;
		}else{
			int minusCol = col-1;
			int plusCol = col+1;
			
			if(minusCol == colTo || plusCol == colTo ){
				
				
				initRow = row-1;
				endRow = row+1;
				if(initRow == rowTo || endRow == rowTo ){
					return true;	
				}

			}
		}
		
		return false;
	}
	
	
	public static void SetSameColorBy(GemClass endedClass, int pColor, GameObject pWhere){
		SetSameColorByHexa( endedClass,  pColor,  pWhere);
	}
	
	public static void SetSameColorByRock( GemClass endedClass, GameObject pWhere){
		SetSameColorRockByHexa( endedClass, pWhere);
	}
	
	/// <summary>
	/// Flood fill over rocks using the same seven offsets as ValidateRowColHexa. Case 0 tests the
	/// start cell itself, so the start is added when it is a rock and not yet listed. Each new rock
	/// recurses through SetSameColorByRock.
	/// </summary>
	static void SetSameColorRockByHexa(GemClass endedClass, GameObject pWhere){
		uint c = 0;
		GameObject go = null;
		string name = "";
		
		int vertical = 0;
		int horizontal = 0;
		int row = 0;
		int col = 0;
		
		col = endedClass.col; 
		row = endedClass.row;	
		
		while( c<= 6){
			
			switch(c){
				case 0:
					vertical = row;
					horizontal = col;				
				break;
				
				case 1:
					vertical = row - 2;
					horizontal = col+0;		
				break;
				
				case 2:
					vertical = row + 2;
					horizontal = col + 0;		
				break;
				
				case 3:
					vertical = row - 1;
					horizontal = col - 1;		
				break;
				
				case 4:
					vertical = row + 1;
					horizontal = col - 1;	
				break;
				
				case 5:
					vertical = row - 1;
					horizontal = col + 1;	
				break;
				
				case 6:
					vertical = row + 1;
					horizontal = col + 1;	
				break;
			}
			
			// Rows and columns start at 1, so zero or negative coordinates are skipped. Cells past
			// the far edge are skipped by the Find check below.
			if(vertical <= 0 || horizontal <= 0){
				c++;
				continue;
			}			
			
			name = "r"+vertical+"c"+horizontal;
			
			Transform t = pWhere.transform.Find(name);
			if(!t){
				c++;
				continue;
			}
			
			go = t.gameObject;  
			GemClass nextGem = (GemClass)go.GetComponent("GemClass") ;
			
			if(nextGem.IsRock() && sameColor.IndexOf(nextGem) == -1){
				sameColor.Add(nextGem);
				SetSameColorByRock(nextGem, pWhere);
			}			
			c++;
		}
	}

	
	/// <summary>
	/// Same seven-cell walk, but it collects only plain gems whose faceID equals pColor. Blocked,
	/// help, rock, magic, bomb and treasure cells are excluded. It recurses through SetSameColorBy,
	/// so recursion depth grows with the size of the connected region.
	/// </summary>
	static void SetSameColorByHexa(GemClass endedClass, int pColor, GameObject pWhere){
		uint c = 0;
		GameObject go = null;
		string name = "";
		
		int vertical = 0;
		int horizontal = 0;
		int row = 0;
		int col = 0;
		
		col = endedClass.col; 
		row = endedClass.row;	
		
		while( c<= 6){
		
			switch(c){
				case 0:
					vertical = row;
					horizontal = col;				
				break;
				
				case 1:
					vertical = row - 2;
					horizontal = col+0;		
				break;
				
				case 2:
					vertical = row + 2;
					horizontal = col + 0;		
				break;
				
				case 3:
					vertical = row - 1;
					horizontal = col - 1;		
				break;
				
				case 4:
					vertical = row + 1;
					horizontal = col - 1;	
				break;
				
				case 5:
					vertical = row - 1;
					horizontal = col + 1;	
				break;
				
				case 6:
					vertical = row + 1;
					horizontal = col + 1;	
				break;
			}
			
			if(vertical <= 0 || horizontal <= 0){
				c++;
				continue;
			}			
			
			name = "r"+vertical+"c"+horizontal;
			
			Transform t = pWhere.transform.Find(name);
			if(!t){
				c++;
				continue;
			}
			
			go = t.gameObject;  
			GemClass nextGem = (GemClass)go.GetComponent("GemClass") ;
			
			// The final IndexOf test is required: without it, two matching neighbours would keep
			// recursing into each other.
			if(
				nextGem.faceID == pColor && 
				nextGem.IsGem() &&
			   !nextGem.IsBlocked() && 
			   !nextGem.IsHelp() && 
			   !nextGem.IsRock() && 
			   !nextGem.IsMagic() && 
			   !nextGem.IsBomb() &&
			   !nextGem.IsTreasure() &&
			   	sameColor.IndexOf(nextGem) == -1){				
					sameColor.Add(nextGem);					
					SetSameColorBy(nextGem, pColor, pWhere);
			}			
			c++;
		}
	}
	
	
	
	
	
	
	
	
	
	
	
	
	
	/// <summary>
	/// Gives the direction of rcEnded relative to rcBegan. A smaller row means "T", otherwise "B",
	/// and a different column adds an "R" or "L" prefix. Equal rows fall into the B variants, e.g.
	/// began r4c2, ended r4c3 gives "RB".
	/// </summary>
	public static string GetHintPosition(RowCol rcBegan, RowCol rcEnded){
		string v = string.Empty;
		
		if(rcEnded.col == rcBegan.col){
			if(rcEnded.row < rcBegan.row){
				v = "T";
			}else{
				v = "B";
			}			
		}else if(rcEnded.col > rcBegan.col){
			if(rcEnded.row < rcBegan.row){
				v = "RT";
			}else{
				v = "RB";
			}			
		}else{
			if(rcEnded.row < rcBegan.row){
				v = "LT";
			}else{
				v = "LB";
			}			
		}
		
		
		return v;
	}
	
	
	
	/// <summary>
	/// Like SetSameColorByHexa but with a looser filter: the cell must be a gem, match pColor and
	/// not be blocked. Results go into sameNumbers, and the method recurses into itself.
	/// </summary>
	public static void GetSameNumberByHexa(GemClass endedClass, int pColor, GameObject pWhere){
		uint c = 0;
		GameObject go = null;
		string name = "";
		
		int vertical = 0;
		int horizontal = 0;
		int row = 0;
		int col = 0;
		
		col = endedClass.col; 
		row = endedClass.row;	
		
		while( c<= 6){
		
			switch(c){
				case 0:
					vertical = row;
					horizontal = col;				
				break;
				
				case 1:
					vertical = row - 2;
					horizontal = col+0;		
				break;
				
				case 2:
					vertical = row + 2;
					horizontal = col + 0;		
				break;
				
				case 3:
					vertical = row - 1;
					horizontal = col - 1;		
				break;
				
				case 4:
					vertical = row + 1;
					horizontal = col - 1;	
				break;
				
				case 5:
					vertical = row - 1;
					horizontal = col + 1;	
				break;
				
				case 6:
					vertical = row + 1;
					horizontal = col + 1;	
				break;
			}
			
			if(vertical <= 0 || horizontal <= 0){
				c++;
				continue;
			}			
			
			name = "r"+vertical+"c"+horizontal;
			
			Transform t = pWhere.transform.Find(name);
			if(!t){
				c++;
				continue;
			}
			
			go = t.gameObject;  
			GemClass nextGem = (GemClass)go.GetComponent("GemClass") ;
			
			
			if(nextGem.IsGem() && nextGem.faceID == pColor && !nextGem.IsBlocked() && sameNumbers.IndexOf(nextGem) == -1){
				sameNumbers.Add(nextGem);					
				GetSameNumberByHexa(nextGem, pColor, pWhere);				
			}
			
			c++;
		}
	}
	

	
	/// <summary>
	/// Returns the distinct column numbers of the named cells, sorted ascending. For names r2c3,
	/// r4c3, r1c1 it returns [1, 3]; an empty list gives an empty result.
	/// </summary>
	public static ArrayList GetColsAffected(ArrayList names){
		ArrayList cols = new ArrayList();
		
		for(int i = 0; i < names.Count; i++){
			string name = names[i].ToString();
			int col = RowCol.GetColByName(name);
						
			if(cols.IndexOf(col) == -1){
				cols.Add(col);	
			}			
		}	
			
		cols.Sort();
		return cols;
	}
	
	/// <summary>
	/// The result has two keys. "counter" maps "r_{col}" to the number of removed cells in that
	/// column. "array" holds {row, name} tables for surviving cells whose row changes.
	/// </summary>
	public static Hashtable GetGemsToMoveByStringList(ArrayList listNamesExplodes, DisplayPoints displayPoints ){
		// A POSICAO NO ARRAY (col3[3]) NA VERDADE E O INDEX DO RESULTADO NO HASH (header7x9[3])
		ArrayList cols = GetColsAffected(listNamesExplodes);		
		
		Hashtable rc_troco = new Hashtable();
		//a key -> counter
		rc_troco.Add("counter", new Hashtable());
		
		//a key -> array
		rc_troco.Add("array", new ArrayList());
		
		int new_row =0;
		int plus_rows = 0;
		
		ArrayList pointsByCol;
		
		
		foreach(int col in cols){
			
			pointsByCol = displayPoints.GetAllRowColByCol(col);
			
			//AS LINHAS COMECAM POR BAIXO
			pointsByCol.Reverse();
			
			plus_rows =0;//MOVIMENTO NA LINHA
			((Hashtable)rc_troco["counter"]).Add("r_"+col, plus_rows);
			foreach(RowCol rc in pointsByCol){
				if(listNamesExplodes.IndexOf(rc.name) != -1){
					plus_rows++;
					
					((Hashtable)rc_troco["counter"])["r_"+col] = plus_rows;
				} else{
					// Each removed cell already passed pushes a survivor down two rows, the
					// same-column spacing. Example, walking r9, r7, r5 with r7 removed: r9 keeps
					// its row, r7 raises plus_rows to 1, and r5 gets new row 7.
					new_row = rc.row + (2 * plus_rows);
					
					// Cells that do not move are left out of "array".
					if(new_row != rc.row){
						ArrayList array = (ArrayList)rc_troco["array"];
						Hashtable data = new Hashtable();
						data["row"] = new_row;
						data["name"] = rc.name;
						array.Add(data);
					}
				}
			}
		}
		
		return rc_troco;
	}
	
}
