/*
 * Models a grid map as a flat, row-major list of cells and answers questions about those cells.
 * GetMapUnit maps (x, y) to the index x + y * width and returns null for anything off the grid.
 * GetNeighborMapUnits builds on it to return up to four orthogonal neighbours. The melee, range
 * and enemy-range queries pick cells by their fogState values and their neighbourhood.
 * GetDataOut2In lists every cell in a clockwise spiral from the corner inward. listData must hold
 * exactly width * height cells in this order.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapData {

    public List<MapUnit> listData = new List<MapUnit>();
    public int width;   //右正
    public int height;  //下正
    public int startX;
    public int startY;

    /// <summary>
    /// Checks left, right, up and down in that order and drops positions that are off the grid, so
    /// a corner cell yields two neighbours. Returns null, not an empty list, when the map has no
    /// cells.
    /// </summary>
    public List<MapUnit> GetNeighborMapUnits(MapUnit mu){
        if(listData == null || listData.Count == 0){ return null; }
        List<MapUnit> retList = new List<MapUnit>();
        if(GetMapUnit(mu.x - 1, mu.y) != null){
            retList.Add(GetMapUnit(mu.x - 1, mu.y));
        }
        if(GetMapUnit(mu.x + 1, mu.y) != null){
            retList.Add(GetMapUnit(mu.x + 1, mu.y));
        }
        if(GetMapUnit(mu.x, mu.y - 1) != null){
            retList.Add(GetMapUnit(mu.x, mu.y - 1));
        }
        if(GetMapUnit(mu.x, mu.y + 1) != null){
            retList.Add(GetMapUnit(mu.x, mu.y + 1));
        }
        return retList;
    }

    public MapUnit GetMapUnit(int x, int y){
        // The bounds check stops coordinates from wrapping into another row. Without it, (width,
        // 0) would index the first cell of row 1.
        if(x < 0 || x >= width || y < 0 || y >= height){
            return null;
        }
        return listData[x + y * width];
    }


    /// <summary>
    /// Walks clockwise from (0,0): right until it hits an edge or a visited cell, then down, left
    /// and up, repeating. nState counts the turns, and nState % 4 picks the direction. For width 3
    /// and height 2, the order is (0,0), (1,0), (2,0), (2,1), (1,1), (0,1).
    /// </summary>
    public List<MapUnit> GetDataOut2In(){
        int nState = 0;
        int x = 0;
        int y = 0;

        List<MapUnit> retList = new List<MapUnit>();
        retList.Add(listData[0]);
        while(true){
            // This is the only exit from the loop. It is checked before each step, so the walk
            // ends once every cell has been added.
            if(retList.Count == listData.Count){
                break;
            }
            if(nState % 4 == 0){
                int nx = x + 1;
                int ny = y;
                if(
                    nx >= width || nx < 0 || 
                    ny >= height || ny < 0 ||
                    retList.IndexOf(listData[nx + ny * width]) != -1
                ){
                    // A blocked step only turns the walker. Its position stays the same, and the
                    // next pass tries the new direction.
                    nState++;
                }
                else{
                    retList.Add(listData[nx + ny * width]);
                    x = nx;
                    y = ny;
                }
            }
            else if(nState % 4 == 1){
                int nx = x;
                int ny = y + 1;
                if(
                    nx >= width || nx < 0 || 
                    ny >= height || ny < 0 ||
                    retList.IndexOf(listData[nx + ny * width]) != -1
                ){
                    nState++;
                }
                else{
                    retList.Add(listData[nx + ny * width]);
                    x = nx;
                    y = ny;
                }
            }
            else if(nState % 4 == 2){
                int nx = x - 1;
                int ny = y;
                if(
                    nx >= width || nx < 0 || 
                    ny >= height || ny < 0 ||
                    retList.IndexOf(listData[nx + ny * width]) != -1
                ){
                    nState++;
                }
                else{
                    retList.Add(listData[nx + ny * width]);
                    x = nx;
                    y = ny;
                }
            }
            else if(nState % 4 == 3){
                int nx = x;
                int ny = y - 1;
                if(
                    nx >= width || nx < 0 || 
                    ny >= height || ny < 0 ||
                    retList.IndexOf(listData[nx + ny * width]) != -1
                ){
                    nState++;
                }
                else{
                    retList.Add(listData[nx + ny * width]);
                    x = nx;
                    y = ny;
                }
            }
        }
        return retList;
    }

    /// <summary>
    /// Collects each cell with fogState 2, plus those of its neighbours whose fogState is not 0.
    /// IndexOf keeps a cell from being added twice when fogState-2 cells are adjacent.
    /// </summary>
    public List<MapData.MapUnit> GetMapUnitMelee(){
        List<MapData.MapUnit> retList = new List<MapData.MapUnit>();
        foreach(MapData.MapUnit mu in listData){
            if(mu.fogState == 2){
                if(retList.IndexOf(mu) == -1){
                    retList.Add(mu);
                }
                foreach(MapData.MapUnit muSub in this.GetNeighborMapUnits(mu)){
                    if(retList.IndexOf(muSub) == -1 && muSub.fogState != 0){
                        retList.Add(muSub);
                    }
                }
            }
        }
        return retList;

    }

    /// <summary>
    /// Widens the melee set by one more step. The melee set is built twice, so adding to retList
    /// does not alter the list being iterated.
    /// </summary>
    public List<MapData.MapUnit> GetMapUnitRange(){        
        List<MapData.MapUnit> retList = this.GetMapUnitMelee();
        foreach(MapData.MapUnit mu in this.GetMapUnitMelee()){
            foreach(MapData.MapUnit muSub in this.GetNeighborMapUnits(mu)){
                if(muSub.fogState != 0 && retList.IndexOf(muSub) == -1){
                    retList.Add(muSub);
                }
            }
        }
        return retList;
    }

    /// <summary>
    /// Keeps a cell whose fogState is 1 or 2. It also keeps any other cell within Manhattan
    /// distance 2 of a fogState-2 cell: (3,3) qualifies through (4,4) but not through (5,4). The
    /// break adds each cell at most once.
    /// </summary>
    public List<MapData.MapUnit> GetMapUnitInEnemyRange(){
        List<MapData.MapUnit> retList = new List<MapData.MapUnit>();
        foreach(MapData.MapUnit mu in listData){
            if(mu.fogState == 1 || mu.fogState == 2){
                retList.Add(mu);
            }
            else{
                foreach(MapData.MapUnit target in listData){
                    if(target != mu && target.fogState == 2){
                        if(Mathf.Abs(target.x - mu.x) + Mathf.Abs(target.y - mu.y) <= 2){
                            retList.Add(mu);
                            break;
                        }
                    }
                }
            }
        }
        return retList;
    }

    public class MapUnit {
        public GameObject gameObject;
        public int x;
        public int y;

        public Monster monster;
        public Interaction interaction;
        public int fogState;
        public bool watch;
        public bool detect;
    }
}
