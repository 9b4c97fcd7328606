/*
 * Produces the list of buildings that can be placed, each with a name, a description, level-1
 * costs, prerequisite buildings and an enabled flag. Init loads the dependency table and then
 * fills a fixed 22-entry array in the sequence below. Each entry is built from the shared
 * definitions, the town server's cost and building queries, and the shared per-type count limits.
 * GetBuildingDetails later looks an entry up by type.
 */
using System.Collections;
using GameEngineLib;

public class AvailableBuildingsList : BuildingProductionBase {
    BuildingDependencies dependencies = new BuildingDependencies();
    SharedConstantsBuildingCountMax buildingMax = new SharedConstantsBuildingCountMax();
    public AvailableBuildingsList() {
    }
	public override void Init()
	{
        base.Init();
        // Must run before the entries below, because GetNeededBuildings reads the dependency list
        // this fills.
        dependencies.Init();
        // The array size must match the number of assignments below, and array index order differs
        // from type number order.
        productList = new BuildingProduct[22];

        productList[0] = AddProductDetails(2);
        productList[1] = AddProductDetails(3);
        productList[2] = AddProductDetails(5);
        productList[3] = AddProductDetails(10);
        productList[4] = AddProductDetails(11);
        productList[5] = AddProductDetails(12);
        productList[6] = AddProductDetails(13);
        productList[7] = AddProductDetails(7);
        productList[8] = AddProductDetails(6);
        productList[9] = AddProductDetails(14);
        productList[10] = AddProductDetails(9);
        productList[11] = AddProductDetails(15);
        productList[12] = AddProductDetails(17);
        productList[13] = AddProductDetails(18);
        productList[14] = AddProductDetails(19);
        productList[15] = AddProductDetails(20);
        productList[16] = AddProductDetails(21);
        productList[17] = AddProductDetails(22);
        productList[18] = AddProductDetails(23);
        productList[19] = AddProductDetails(24);
        productList[20] = AddProductDetails(4);
        productList[21] = AddProductDetails(8);
	}

    /// <summary>
    /// Linear search by type. When no entry matches, it returns a newly created, empty
    /// BuildingProduct rather than null.
    /// </summary>
    public BuildingProduct GetBuildingDetails(int type) {
        BuildingProduct product = new BuildingProduct();
        foreach(BuildingProduct p in productList) {
            if (type==p.type) {
                product = p;
                break;
            }
        }
        return product;
    }

    BuildingProduct AddProductDetails(ushort currentType) {
        BuildingProduct product = new BuildingProduct();
        product.type = currentType;
        product.name = definitions.BuildingName(currentType);
        product.details = definitions.BuildingDescription(currentType);
        // Costs are requested for level 1.
        product.neededResources = townServer.GetBuildingCosts(currentType, 1);
        product.upkeepResources = null;
        product.neededBuildings = GetNeededBuildings(currentType);
        // Disabled once the town already holds the per-type maximum; see MaxCountReached.
        product.enabled = !MaxCountReached(currentType);
        return product;
    }
	BuildingDetails.NeededBuilding[] GetNeededBuildings(ushort targetType) {
        ArrayList neededList = dependencies.GetDependencies(targetType);
        // One element per matching dependency row, so a type with no prerequisites gets an empty
        // array.
        BuildingDetails.NeededBuilding[] needed = new BuildingDetails.NeededBuilding[neededList.Count];
        for (int i=0; i<neededList.Count; i++) {
            BuildingDependencies.BuildingDependency dep = (BuildingDependencies.BuildingDependency)neededList[i];
            needed[i].buildingType = dep.dep_buildingType;
            needed[i].minLevel = dep.dep_buildingLevel;
        }
        return needed;
    }

    /// <summary>
    /// The limit table holds rows of type and maximum count, and the first row for the type
    /// decides. Types absent from the table are never capped. Example: a row for type 10 with limit
    /// 2, and two type-10 buildings already in town, returns true.
    /// </summary>
    bool MaxCountReached(ushort buildingType) {
        bool retval = false;
        for (int i=0; i<buildingMax.BuildingCountMax.GetLength(0); i++) {
            if (buildingMax.BuildingCountMax[i,0]==buildingType) {
                int count = townServer.FindBuildings(buildingType).Count;
                    retval = (count>=buildingMax.BuildingCountMax[i,1]);
                break;
            }
        }
        return retval;
    }
}
