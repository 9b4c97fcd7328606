/*
 * Loads the shared dependency table into a list of structs and answers which prerequisites a
 * building type has. Init must be called before GetDependencies, or every query returns an empty
 * list.
 */
using System.Collections;

public class BuildingDependencies {
    ArrayList depList = new ArrayList();
    public BuildingDependencies() {
    }
    public struct BuildingDependency {
        public ushort buildingType;
        public ushort dep_buildingType;
        public ushort dep_buildingLevel;
   }

    public void Init() {
        GameEngineLib.SharedConstantsBuildingDependencies deps = new GameEngineLib.SharedConstantsBuildingDependencies();
        for (int i=0; i<deps.BuildingDependencies.GetLength(0); i++) {
            BuildingDependency dep = new BuildingDependency();
            // Each table row holds the building type, the required building type and its minimum
            // level.
            dep.buildingType = deps.BuildingDependencies[i,0];
            dep.dep_buildingType = deps.BuildingDependencies[i,1];
            dep.dep_buildingLevel = deps.BuildingDependencies[i,2];
            depList.Add(dep);
        }
    }
    /// <summary>
    /// Returns a new list of all matching rows on each call, empty when the type has no
    /// prerequisites.
    /// </summary>
    public ArrayList GetDependencies(ushort targetType) {
        ArrayList neededList = new ArrayList();
        foreach(BuildingDependency dep in depList) {
            if (dep.buildingType==targetType) {
                neededList.Add(dep);
            }
        }
        return neededList;
    }
}
