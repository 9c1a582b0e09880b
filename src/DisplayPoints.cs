/*
 * Registry of board cell positions keyed "r{row}c{col}". Each cell is also kept in a per-column
 * list in the order AddPoint received it, so the first and last lookups refer to that insertion
 * order.
 */
using UnityEngine;
using System.Collections;

public class DisplayPoints{
	
	private Hashtable points;
	private Hashtable pointsByCol;
	/// <summary>
	/// Holds the same list objects as pointsByCol, in the order columns first appeared; only its
	/// Count is read here.
	/// </summary>
	private ArrayList cols;//tabela por colunas.
	
	public DisplayPoints(){
		points = new Hashtable();
		pointsByCol = new Hashtable();		
		cols = new ArrayList();	
	}
	
	public void AddPoint(int row, int col, Vector2 v2){
		string name = "r"+row+"c"+col;
		// Hashtable.Add throws on a name already present, so each cell can be registered only
		// once.
		points.Add( name, new RowCol(row, col, v2));
		
		if(!pointsByCol.ContainsKey("c_"+col)){
			pointsByCol.Add("c_"+col, new ArrayList());
			cols.Add(pointsByCol["c_"+col]);
		}
		
		ArrayList al = (ArrayList)pointsByCol["c_"+col];
		al.Add(points[name]);
		
	}
		
	
	public Vector2 GetPointByName(string name){
		RowCol rc = (RowCol)points[name];	
		return rc.point;
	}
	
	public Vector2 GetPointByRowCol(int row, int col){
		RowCol rc = (RowCol)points["r"+row+"c"+col];	
		return rc.point;
	}
	
	public ArrayList GetAllRowColByCol(int col){			
		return (ArrayList)pointsByCol["c_"+col];
	}
	
	//Verificar colunas e linhas para possibilitar o
	//auto-grow
	public ArrayList GetAllRowColInLastRow(){
		ArrayList newgemsList = new ArrayList();
		for( int x=1;x<=cols.Count ;x++){
		   ArrayList colPoints =  GetAllRowColByCol(x);
		   RowCol rc = (RowCol)colPoints[colPoints.Count-1];
			newgemsList.Add(rc);
		}
		return newgemsList;
	}
	
	public bool IsLastRowInCol(int rowSelected, int colToSearch){		
		ArrayList colPoints =  GetAllRowColByCol(colToSearch);			
		RowCol rc = (RowCol)colPoints[colPoints.Count-1];
		
		return rowSelected == rc.row;
	}
	
	public string GetFirstGemNameInCol(int colToSearch){
		ArrayList colPoints =  GetAllRowColByCol(colToSearch);			
		// "First" means first inserted; an in-place Reverse done on this list elsewhere swaps what
		// this and GetLastGemNameInCol return.
		RowCol rc = (RowCol)colPoints[0];		
		return "r"+rc.row+"c"+rc.col;
	}
	
	public string GetLastGemNameInCol(int colToSearch){
		ArrayList colPoints =  GetAllRowColByCol(colToSearch);			
		RowCol rc = (RowCol)colPoints[colPoints.Count-1];		
		return "r"+rc.row+"c"+rc.col;
	}
	
	public ArrayList GetListAllPoints(){
		ArrayList ls = new ArrayList();
		
		foreach(string name in points.Keys){
			ls.Add(name);	
		}
		
		return ls;	
	}
}
